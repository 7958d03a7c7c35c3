-- PRIBENIX 3.2 initial data, MariaDB dialect.
-- Run by Install/Step3_2_1.aspx before it creates the site administrator.

INSERT INTO pribenix_Roles (ApplicationID, RoleName, FriendlyRoleName, Description, IsBuiltIn) VALUES
    (1, 'RegisteredUsers', '注册用户', '所有注册用户', 1),
    (1, 'Administrators', '超级管理员', '拥有站点的全部管理权限', 1),
    (1, 'ContentAdministrators', '内容管理员', '管理站点内容', 1)
GO

-- PresentAreaIDs: UserDomain 1, CompanyUserDomain 2, ClubDomain 3, Channel 11, Manage 12
INSERT INTO pribenix_PresentAreas (PresentAreaID, ThemeLocation, DefaultTheme, DefaultAppearance, EnableThemes) VALUES
    (1, '~/Themes/UserDomain/', 'default', 'default', 1),
    (2, '~/Themes/CompanyUserDomain/', 'default', 'default', 1),
    (3, '~/Themes/ClubDomain/', 'default', 'default', 1),
    (11, '~/Themes/Channel/', 'default', 'default', 0),
    (12, '~/Themes/Manages/', 'default', 'default', 0)
GO

-- ===== common services (notices, activities, points, areas) =====

-- Site settings: the administrator's address, the sender of mass email (the wizard does not ask for it), and points on; other settings keep their defaults
INSERT IGNORE INTO pribenix_SiteSettings (SettingsID, SettingsXML) VALUES
    (1, '<?xml version="1.0" encoding="utf-16"?><SiteSettings><AdminEmailAddress>admin@localhost</AdminEmailAddress><EnablePoints>true</EnablePoints></SiteSettings>')
GO

-- NoticeItemKeys: NewPrivateMessage, NewGuestBookPost (ApplicationIDs: User 1, Friend 2)
INSERT INTO pribenix_NoticeItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (1, 'NewPrivateMessage', 1, '新私信'),
    (2, 'NewGuestBookPost', 1, '新留言')
GO

-- ActivityItemKeys: UpdateProfile, UpdateAvatar
INSERT INTO pribenix_ActivityItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (1, 'UpdateProfile', 1, '更新个人资料'),
    (2, 'UpdateAvatar', 1, '更新头像')
GO

-- UserPointItemKeys: InviteFriend
INSERT INTO pribenix_UserPointItemRoles (ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints) VALUES
    ('InviteFriend', '邀请好友', 10, 5, 0, 0)
GO

-- Areas: the provinces, municipalities and regions of China (AreaID is the administrative division code)
INSERT INTO pribenix_Areas (AreaID, ParentID, Name, DisplayOrder) VALUES
    (110000, 0, '北京市', 1), (120000, 0, '天津市', 2), (130000, 0, '河北省', 3), (140000, 0, '山西省', 4),
    (150000, 0, '内蒙古自治区', 5), (210000, 0, '辽宁省', 6), (220000, 0, '吉林省', 7), (230000, 0, '黑龙江省', 8),
    (310000, 0, '上海市', 9), (320000, 0, '江苏省', 10), (330000, 0, '浙江省', 11), (340000, 0, '安徽省', 12),
    (350000, 0, '福建省', 13), (360000, 0, '江西省', 14), (370000, 0, '山东省', 15), (410000, 0, '河南省', 16),
    (420000, 0, '湖北省', 17), (430000, 0, '湖南省', 18), (440000, 0, '广东省', 19), (450000, 0, '广西壮族自治区', 20),
    (460000, 0, '海南省', 21), (500000, 0, '重庆市', 22), (510000, 0, '四川省', 23), (520000, 0, '贵州省', 24),
    (530000, 0, '云南省', 25), (540000, 0, '西藏自治区', 26), (610000, 0, '陕西省', 27), (620000, 0, '甘肃省', 28),
    (630000, 0, '青海省', 29), (640000, 0, '宁夏回族自治区', 30), (650000, 0, '新疆维吾尔自治区', 31),
    (710000, 0, '台湾省', 32), (810000, 0, '香港特别行政区', 33), (820000, 0, '澳门特别行政区', 34),
    (110101, 110000, '东城区', 1), (110102, 110000, '西城区', 2), (110105, 110000, '朝阳区', 3), (110106, 110000, '丰台区', 4),
    (110107, 110000, '石景山区', 5), (110108, 110000, '海淀区', 6),
    (310101, 310000, '黄浦区', 1), (310104, 310000, '徐汇区', 2), (310105, 310000, '长宁区', 3), (310115, 310000, '浦东新区', 4),
    (440100, 440000, '广州市', 1), (440300, 440000, '深圳市', 2), (440400, 440000, '珠海市', 3), (440600, 440000, '佛山市', 4),
    (440103, 440100, '荔湾区', 1), (440104, 440100, '越秀区', 2), (440106, 440100, '天河区', 3),
    (330100, 330000, '杭州市', 1), (330200, 330000, '宁波市', 2), (330300, 330000, '温州市', 3),
    (320100, 320000, '南京市', 1), (320500, 320000, '苏州市', 2), (320200, 320000, '无锡市', 3)
GO

-- ===== Bookmark =====
-- Bookmark (ApplicationID 114): its notice, activity and point items
INSERT INTO pribenix_NoticeItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (114001, 'NewBookmarkComment', 114, '网摘新评论')
GO

INSERT INTO pribenix_ActivityItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (114001, 'NewUserBookmark', 114, '收藏网摘'),
    (114002, 'NewBookmarkComment', 114, '评论网摘'),
    (114003, 'NewBookmarkVote', 114, '支持网摘')
GO

INSERT INTO pribenix_UserPointItemRoles (ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints) VALUES
    ('CreateUserBookmark', '收藏网摘', 2, 1, 0, 0),
    ('DeleteUserBookmark', '删除网摘', -2, -1, 0, 0),
    ('CreateBookmarkComment', '评论网摘', 1, 1, 0, 0),
    ('DeleteBookmarkComment', '删除网摘评论', -1, -1, 0, 0),
    ('VoteBookmark', '网摘被支持', 1, 0, 1, 0),
    ('RecommendedBookmark', '网摘被推荐', 5, 2, 2, 0)
GO

-- ===== Forum =====
-- Forum (ApplicationID 113): the notice a reply sends to the author of the post it answers
INSERT INTO pribenix_NoticeItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (113001, 'NewForumPost', 113, '论坛贴子被回复')
GO
-- ===== Blog =====
-- NoticeItemKeys: NewBlogComment; UserPointItemKeys: RateBlogThread (ApplicationID Blog 111)
INSERT INTO pribenix_NoticeItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (1111, 'NewBlogComment', 111, '日志的新评论')
GO

INSERT INTO pribenix_UserPointItemRoles (ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints) VALUES
    ('RateBlogThread', '为日志评分', 1, 0, 0, 0)
GO

-- ===== MiniBlog =====
-- NoticeItemKeys: NewMiniBlogComment; ActivityItemKeys: NewMiniBlogThread, NewMiniBlogComment (ApplicationID MiniBlog 120)
INSERT INTO pribenix_NoticeItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (1201, 'NewMiniBlogComment', 120, '迷你博客的新评论')
GO

INSERT INTO pribenix_ActivityItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (1201, 'NewMiniBlogThread', 120, '发表迷你博客'),
    (1202, 'NewMiniBlogComment', 120, '评论迷你博客')
GO

-- UserPointItemKeys of the mini-blog
INSERT INTO pribenix_UserPointItemRoles (ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints) VALUES
    ('CreateMiniBlogThread', '发表迷你博客', 2, 1, 0, 0),
    ('DeleteMiniBlogThread', '删除迷你博客', -2, -1, 0, 0),
    ('CreateMiniBlogComment', '评论迷你博客', 1, 0, 0, 0),
    ('DeleteMiniBlogComment', '删除迷你博客评论', -1, 0, 0, 0)
GO
-- ===== Gallery =====
-- Gallery (ApplicationID 112): its notice and point items
INSERT INTO pribenix_NoticeItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (112001, 'NewPhotoComment', 112, '照片新评论')
GO

INSERT INTO pribenix_UserPointItemRoles (ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints) VALUES
    ('RateGalleryThread', '对图片进行星级评价', 1, 1, 0, 0),
    ('RecommendedGalleryThread', '图片被推荐', 5, 5, 1, 0)
GO

-- ===== Event and File =====
-- 活动的角色(匿名用户、活动成员、活动经理、活动发起人)及其权限: 成员可上传照片、发表留言、邀请好友
INSERT INTO pribenix_Roles (ApplicationID, RoleName, FriendlyRoleName, Description, IsBuiltIn) VALUES
    (1, 'Anonymous', '匿名用户', '未登录的访问者', 1),
    (116, 'EventMember', '活动成员', '参加活动的用户', 1),
    (116, 'EventManager', '活动经理', '管理活动的成员', 1),
    (1, 'Owner', '拥有者', '内容的发起人', 1)
GO

INSERT INTO pribenix_PermissionItemsInUserRoles (RoleID, ApplicationID, ItemKey, AllowType)
    SELECT r.RoleID, 116, k.ItemKey, 1 FROM pribenix_Roles r
        JOIN (SELECT 'UploadEventPhoto' AS ItemKey UNION ALL SELECT 'CreateEventPost' UNION ALL SELECT 'InviteFriendJoinEvent') k
        WHERE r.RoleName IN ('EventMember', 'EventManager', 'Owner')
GO

INSERT INTO pribenix_PermissionItemsInUserRoles (RoleID, ApplicationID, ItemKey, AllowType)
    SELECT RoleID, 116, 'CreateEventPost', 1 FROM pribenix_Roles WHERE RoleName = 'RegisteredUsers'
GO

-- ===== Follow-ups: club activities =====
-- ActivityItemKeys of the forum (113) and the event (116) that DisposeActivityForForum and DisposeActivityForEvent read
INSERT INTO pribenix_ActivityItems (ItemID, ItemKey, ApplicationID, ItemName) VALUES
    (113001, 'NewForumThread', 113, '发布论坛主题'),
    (113002, 'NewForumPost', 113, '回复论坛主题'),
    (116001, 'NewEventThread', 116, '发起活动'),
    (116002, 'NewEventPost', 116, '发表活动留言'),
    (116003, 'NewEventMember', 116, '参加活动'),
    (116004, 'NewEventPhoto', 116, '上传活动照片'),
    (116005, 'NewEventPhotoComment', 116, '评论活动照片')
GO

-- UserPointItemKeys: RecommendedClub (DisposePointForReCommendedClub)
INSERT INTO pribenix_UserPointItemRoles (ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints) VALUES
    ('RecommendedClub', '群组被推荐', 5, 2, 2, 0)
GO

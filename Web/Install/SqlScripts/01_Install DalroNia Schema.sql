-- PRIBENIX 3.2 database schema, MariaDB dialect.
-- Run by Install/Step3_1.aspx through the SQL Server stand-in, one piece between GO lines at a time.
-- Procedure parameters are named p_X (the stand-in binds the caller's @X to them).

CREATE TABLE pribenix_Users (
    UserID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MembershipID CHAR(36) NOT NULL DEFAULT (UUID()),
    UserName VARCHAR(64) NOT NULL,
    DisplayName VARCHAR(64) NOT NULL DEFAULT '',
    Password VARCHAR(128) NOT NULL DEFAULT '',
    PrivateEmail VARCHAR(256) NOT NULL DEFAULT '',
    PublicEmail VARCHAR(256) NOT NULL DEFAULT '',
    UserType INT NOT NULL DEFAULT 1,
    IsActivated TINYINT(1) NOT NULL DEFAULT 1,
    IsBanned TINYINT(1) NOT NULL DEFAULT 0,
    Language VARCHAR(32) NOT NULL DEFAULT 'zh-CN',
    Theme VARCHAR(64) NOT NULL DEFAULT '',
    ThemeAppearance VARCHAR(64) NOT NULL DEFAULT '',
    `Rank` INT NOT NULL DEFAULT 0,
    DatabaseQuota BIGINT NOT NULL DEFAULT 0,
    DatabaseQuotaUsed BIGINT NOT NULL DEFAULT 0,
    CreateDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastActivity DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UNIQUE KEY IX_pribenix_Users_UserName (UserName)
)
GO

CREATE TABLE pribenix_Roles (
    RoleID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApplicationID INT NOT NULL DEFAULT 0,
    RoleName VARCHAR(64) NOT NULL,
    FriendlyRoleName VARCHAR(64) NOT NULL DEFAULT '',
    Description VARCHAR(512) NOT NULL DEFAULT '',
    IsBuiltIn TINYINT(1) NOT NULL DEFAULT 0,
    UNIQUE KEY IX_pribenix_Roles_RoleName (RoleName)
)
GO

CREATE TABLE pribenix_UsersInRoles (
    UserID INT NOT NULL,
    RoleID INT NOT NULL,
    PRIMARY KEY (UserID, RoleID)
)
GO

-- Creates the site administrator named by the install wizard (Step3_2_1).
-- The initial password is "pribenix", stored as the upper-case hex MD5 hash.
CREATE PROCEDURE pribenix_system_CreateAdminUser(IN p_adminName VARCHAR(64))
BEGIN
    DECLARE v_UserID INT;
    INSERT INTO pribenix_Users (UserName, DisplayName, Password)
        VALUES (p_adminName, p_adminName, UPPER(MD5('pribenix')));
    SET v_UserID = LAST_INSERT_ID();
    INSERT INTO pribenix_UsersInRoles (UserID, RoleID)
        SELECT v_UserID, RoleID FROM pribenix_Roles WHERE RoleName IN ('RegisteredUsers', 'Administrators');
END
GO

-- Users: get one user (by ID when p_UserID > 0, else by name), the names of its roles and its person profile
CREATE PROCEDURE pribenix_User_Get(IN p_UserID INT, IN p_UserName VARCHAR(64))
BEGIN
    DECLARE v_UserID INT;
    IF p_UserID > 0 THEN
        SET v_UserID = p_UserID;
    ELSE
        SELECT UserID INTO v_UserID FROM pribenix_Users WHERE UserName = p_UserName;
    END IF;
    SELECT * FROM pribenix_Users WHERE UserID = v_UserID;
    SELECT r.RoleName FROM pribenix_Roles r JOIN pribenix_UsersInRoles ur ON ur.RoleID = r.RoleID WHERE ur.UserID = v_UserID;
    SELECT * FROM pribenix_PersonUsers WHERE UserID = v_UserID;
END
GO

-- Users: create a user in the RegisteredUsers role; p_UserID is 0 when the name is taken
CREATE PROCEDURE pribenix_User_Create(IN p_UserName VARCHAR(64), IN p_DisplayName VARCHAR(64), IN p_Password VARCHAR(128),
    IN p_PrivateEmail VARCHAR(256), IN p_UserType INT, IN p_Language VARCHAR(32), OUT p_UserID INT)
BEGIN
    IF EXISTS (SELECT 1 FROM pribenix_Users WHERE UserName = p_UserName) THEN
        SET p_UserID = 0;
    ELSE
        INSERT INTO pribenix_Users (UserName, DisplayName, Password, PrivateEmail, UserType, Language)
            VALUES (p_UserName, p_DisplayName, p_Password, p_PrivateEmail, p_UserType, p_Language);
        SET p_UserID = LAST_INSERT_ID();
        INSERT INTO pribenix_UsersInRoles (UserID, RoleID)
            SELECT p_UserID, RoleID FROM pribenix_Roles WHERE RoleName = 'RegisteredUsers';
    END IF;
END
GO

-- Site settings: one row holding SiteSettings as XML
CREATE TABLE pribenix_SiteSettings (
    SettingsID INT NOT NULL PRIMARY KEY,
    SettingsXML LONGTEXT NOT NULL
)
GO

CREATE PROCEDURE pribenix_SiteSettings_Get()
BEGIN
    SELECT SettingsXML FROM pribenix_SiteSettings WHERE SettingsID = 1;
END
GO

CREATE PROCEDURE pribenix_SiteSettings_Save(IN p_SettingsXML LONGTEXT)
BEGIN
    INSERT INTO pribenix_SiteSettings (SettingsID, SettingsXML) VALUES (1, p_SettingsXML)
        ON DUPLICATE KEY UPDATE SettingsXML = p_SettingsXML;
END
GO

-- Present areas (user domain, club, channel, manage ...) and where their themes live
CREATE TABLE pribenix_PresentAreas (
    PresentAreaID INT NOT NULL PRIMARY KEY,
    ThemeLocation VARCHAR(256) NOT NULL,
    DefaultTheme VARCHAR(64) NOT NULL DEFAULT 'default',
    DefaultAppearance VARCHAR(64) NOT NULL DEFAULT 'default',
    EnableThemes TINYINT(1) NOT NULL DEFAULT 1
)
GO

CREATE PROCEDURE pribenix_PresentAreas_Get()
BEGIN
    SELECT * FROM pribenix_PresentAreas ORDER BY PresentAreaID;
END
GO

-- Person users: the profile of a user of UserType 1 (one row per user; a user without a row has an empty profile)
CREATE TABLE pribenix_PersonUsers (
    UserID INT NOT NULL PRIMARY KEY,
    CommonName VARCHAR(64) NOT NULL DEFAULT '',
    NickName VARCHAR(64) NOT NULL DEFAULT '',
    Gender INT NOT NULL DEFAULT 0,
    Birthday DATETIME(3) NOT NULL DEFAULT '1900-01-01',
    NowAreaID INT NOT NULL DEFAULT 0,
    HomeAreaID INT NOT NULL DEFAULT 0,
    AvatarUrl VARCHAR(256) NOT NULL DEFAULT '',
    EnableDisplayInMemberList TINYINT(1) NOT NULL DEFAULT 1,
    Degree INT NOT NULL DEFAULT 0,
    School VARCHAR(128) NOT NULL DEFAULT '',
    Interest VARCHAR(512) NOT NULL DEFAULT '',
    Expertise VARCHAR(512) NOT NULL DEFAULT '',
    Stature INT NOT NULL DEFAULT 0,
    Weight INT NOT NULL DEFAULT 0,
    Shape INT NOT NULL DEFAULT 0,
    Blood INT NOT NULL DEFAULT 0,
    Marriage INT NOT NULL DEFAULT 0,
    Mobile VARCHAR(32) NOT NULL DEFAULT '',
    MsnIM VARCHAR(128) NOT NULL DEFAULT '',
    YahooIM VARCHAR(128) NOT NULL DEFAULT '',
    QQIM VARCHAR(32) NOT NULL DEFAULT '',
    SkypeIM VARCHAR(128) NOT NULL DEFAULT '',
    HomeTel VARCHAR(32) NOT NULL DEFAULT '',
    HomeFax VARCHAR(32) NOT NULL DEFAULT '',
    PersonAddress VARCHAR(256) NOT NULL DEFAULT '',
    PersonPostcode VARCHAR(16) NOT NULL DEFAULT '',
    PersonalHomepage VARCHAR(256) NOT NULL DEFAULT '',
    Title VARCHAR(64) NOT NULL DEFAULT '',
    TitleLevel INT NOT NULL DEFAULT 0,
    JobSort VARCHAR(64) NOT NULL DEFAULT '',
    CompanyName VARCHAR(128) NOT NULL DEFAULT '',
    CompanyTrade INT NOT NULL DEFAULT 0,
    CompanyAreaID INT NOT NULL DEFAULT 0,
    WorkTel VARCHAR(32) NOT NULL DEFAULT '',
    CompanyFax VARCHAR(32) NOT NULL DEFAULT '',
    CompanyAddress VARCHAR(256) NOT NULL DEFAULT '',
    CompanyPostcode VARCHAR(16) NOT NULL DEFAULT '',
    CompanyWebAddress VARCHAR(256) NOT NULL DEFAULT ''
)
GO

-- Users: save the theme and appearance of the user's own space
CREATE PROCEDURE pribenix_User_UpdateThemeAppearance(IN p_UserID INT, IN p_Theme VARCHAR(64), IN p_ThemeAppearance VARCHAR(64))
BEGIN
    UPDATE pribenix_Users SET Theme = p_Theme, ThemeAppearance = p_ThemeAppearance WHERE UserID = p_UserID;
END
GO

-- Users: save the storage quota and the storage used
CREATE PROCEDURE pribenix_User_UpdateDatabaseQuota(IN p_UserID INT, IN p_DatabaseQuota BIGINT, IN p_DatabaseQuotaUsed BIGINT)
BEGIN
    UPDATE pribenix_Users SET DatabaseQuota = p_DatabaseQuota, DatabaseQuotaUsed = p_DatabaseQuotaUsed WHERE UserID = p_UserID;
END
GO

-- User domain visits: hit count of each user's space and its recent visitors
CREATE TABLE pribenix_UserDomainHits (
    UserID INT NOT NULL PRIMARY KEY,
    HitTimes INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE pribenix_UserVisits (
    UserID INT NOT NULL,
    VisitorUserID INT NOT NULL,
    LastVisitDate DATETIME(3) NOT NULL,
    PRIMARY KEY (UserID, VisitorUserID)
)
GO

CREATE PROCEDURE pribenix_UserVisit_Create(IN p_UserID INT, IN p_VisitorUserID INT)
BEGIN
    INSERT INTO pribenix_UserDomainHits (UserID, HitTimes) VALUES (p_UserID, 1)
        ON DUPLICATE KEY UPDATE HitTimes = HitTimes + 1;
    IF p_VisitorUserID > 0 AND p_VisitorUserID <> p_UserID THEN
        INSERT INTO pribenix_UserVisits (UserID, VisitorUserID, LastVisitDate) VALUES (p_UserID, p_VisitorUserID, NOW(3))
            ON DUPLICATE KEY UPDATE LastVisitDate = NOW(3);
    END IF;
END
GO

-- T-SQL that the C# data providers build and pass to paging procedures, rewritten for MariaDB:
-- no isolation level or (nolock) hints, no dbo. owner, [x] names quoted, COUNT (x) as COUNT(x),
-- and select Top n as a LIMIT n (T-SQL aliases are case-insensitive: Bookmark's tag subqueries alias
-- pribenix_BookmarkUserTags as u and write U.TagID)
CREATE FUNCTION tsql_to_maria(p_Sql LONGTEXT) RETURNS LONGTEXT DETERMINISTIC
BEGIN
    DECLARE v_Sql LONGTEXT;
    DECLARE v_Top VARCHAR(64);
    SET v_Sql = REGEXP_REPLACE(IFNULL(p_Sql, ''), '(?i)SET\\s+Transaction\\s+Isolation\\s+Level\\s+Read\\s+UNCOMMITTED', ' ');
    SET v_Sql = REGEXP_REPLACE(v_Sql, '(?i)with\\s*\\(\\s*nolock\\s*\\)', ' ');
    SET v_Sql = REGEXP_REPLACE(v_Sql, '(?i)(\\[dbo\\]|\\bdbo)\\.', '');
    SET v_Sql = REGEXP_REPLACE(v_Sql, '\\[([A-Za-z0-9_]+)\\]', '`\\1`');
    SET v_Sql = REGEXP_REPLACE(v_Sql, '(?i)\\bCOUNT\\s+\\(', 'COUNT(');
    SET v_Sql = REGEXP_REPLACE(v_Sql, '(?-i)\\bU\\.TagID', 'u.TagID');
    SET v_Top = REGEXP_SUBSTR(v_Sql, '(?i)\\bselect\\s+top\\s+[0-9]+');
    IF v_Top IS NOT NULL AND v_Top <> '' THEN
        SET v_Sql = CONCAT(REGEXP_REPLACE(v_Sql, '(?i)\\bselect\\s+top\\s+[0-9]+', 'select '), ' LIMIT ', REGEXP_SUBSTR(v_Top, '[0-9]+'));
    END IF;
    RETURN v_Sql;
END
GO

-- ===== full-text search index queue, friends =====
-- Items waiting for the index tasks: SearchTypeCode is a search type settings CODE or a FullTextSearchTypes value
CREATE TABLE pribenix_ItemsForIndex (
    ID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ItemID INT NOT NULL,
    SearchTypeCode VARCHAR(32) NOT NULL,
    DataAction INT NOT NULL,
    DateCreated DATETIME(3) NOT NULL,
    KEY IX_ItemsForIndex_SearchTypeCode (SearchTypeCode, ID)
)
GO

-- Action 4 (Delete) takes the item off the queue, 2 (Update) saves its new DataAction, any other queues it
CREATE PROCEDURE pribenix_ItemForIndex_CreateUpdateDelete(IN p_Action INT, IN p_ItemID INT, IN p_SearchTypeCode VARCHAR(32), IN p_DataAction INT)
BEGIN
    IF p_Action = 4 THEN
        DELETE FROM pribenix_ItemsForIndex WHERE ItemID = p_ItemID AND SearchTypeCode = p_SearchTypeCode AND DataAction = p_DataAction;
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ItemsForIndex SET DataAction = p_DataAction WHERE ItemID = p_ItemID AND SearchTypeCode = p_SearchTypeCode;
    ELSE
        INSERT INTO pribenix_ItemsForIndex (ItemID, SearchTypeCode, DataAction, DateCreated) VALUES (p_ItemID, p_SearchTypeCode, p_DataAction, NOW(3));
    END IF;
END
GO

CREATE PROCEDURE pribenix_ItemsForIndex_Get(IN p_SearchTypeCode VARCHAR(32), IN p_Count INT)
BEGIN
    SELECT ItemID, SearchTypeCode, DataAction FROM pribenix_ItemsForIndex WHERE SearchTypeCode = p_SearchTypeCode ORDER BY ID LIMIT p_Count;
END
GO

-- Friends: each friendship is a row per direction (UserID has FriendUserID as a friend)
CREATE TABLE pribenix_Friends (
    UserID INT NOT NULL,
    FriendUserID INT NOT NULL,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (UserID, FriendUserID)
)
GO

CREATE PROCEDURE pribenix_Friends_GetFriendUserIDs(IN p_UserID INT)
BEGIN
    SELECT FriendUserID FROM pribenix_Friends WHERE UserID = p_UserID ORDER BY DateCreated;
END
GO

-- Users reached from p_UserID through at most p_MaxDepth friendships, nearest first
CREATE PROCEDURE pribenix_Friends_GetConnectPaths(IN p_UserID INT, IN p_MaxDepth INT)
BEGIN
    WITH RECURSIVE Paths (ToUserID, Depth) AS (
        SELECT FriendUserID, 1 FROM pribenix_Friends WHERE UserID = p_UserID
        UNION
        SELECT F.FriendUserID, P.Depth + 1 FROM Paths P INNER JOIN pribenix_Friends F ON F.UserID = P.ToUserID WHERE P.Depth < p_MaxDepth
    )
    SELECT ToUserID FROM Paths WHERE ToUserID <> p_UserID GROUP BY ToUserID ORDER BY MIN(Depth), ToUserID;
END
GO

-- ===== common services (notices, activities, points, areas) and the message center =====

-- Notices: notice items (NoticeItemKeys) and the notices sent to users (NoticeProcessorFactory)
CREATE TABLE pribenix_NoticeItems (
    ItemID INT NOT NULL PRIMARY KEY,
    ItemKey VARCHAR(64) NOT NULL,
    ApplicationID INT NOT NULL DEFAULT 0,
    ItemName VARCHAR(128) NOT NULL DEFAULT '',
    UNIQUE KEY IX_pribenix_NoticeItems_ItemKey (ItemKey)
)
GO

CREATE TABLE pribenix_NoticeRecords (
    NoticeRecordID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApplicationID INT NOT NULL DEFAULT 0,
    NoticeItemID INT NOT NULL,
    NoticeItemKey VARCHAR(64) NOT NULL DEFAULT '',
    UserID INT NOT NULL,
    Receiver VARCHAR(64) NOT NULL DEFAULT '',
    LeadingActorUserID INT NOT NULL DEFAULT 0,
    LeadingActor VARCHAR(64) NOT NULL DEFAULT '',
    LeadingActorUrl VARCHAR(512) NOT NULL DEFAULT '',
    RelativeItemID INT NOT NULL DEFAULT 0,
    RelativeItemName VARCHAR(512) NOT NULL DEFAULT '',
    RelativeItemUrl VARCHAR(512) NOT NULL DEFAULT '',
    Subject VARCHAR(1024) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    ProcessUrl VARCHAR(512) NOT NULL DEFAULT '',
    IsRead TINYINT(1) NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_NoticeRecords_UserID (UserID)
)
GO

CREATE PROCEDURE pribenix_NoticeItems_Get()
BEGIN
    SELECT ItemID, ItemKey, ApplicationID, ItemName FROM pribenix_NoticeItems ORDER BY ItemID;
END
GO

CREATE PROCEDURE pribenix_NoticeRecord_Create(IN p_ApplicationID INT, IN p_NoticeItemID INT, IN p_NoticeItemKey VARCHAR(64),
    IN p_UserID INT, IN p_Receiver VARCHAR(64), IN p_LeadingActorUserID INT, IN p_LeadingActor VARCHAR(64), IN p_LeadingActorUrl VARCHAR(512),
    IN p_RelativeItemID INT, IN p_RelativeItemName VARCHAR(512), IN p_RelativeItemUrl VARCHAR(512), IN p_Subject VARCHAR(1024),
    IN p_Body LONGTEXT, IN p_ProcessUrl VARCHAR(512))
BEGIN
    INSERT INTO pribenix_NoticeRecords (ApplicationID, NoticeItemID, NoticeItemKey, UserID, Receiver, LeadingActorUserID, LeadingActor,
        LeadingActorUrl, RelativeItemID, RelativeItemName, RelativeItemUrl, Subject, Body, ProcessUrl)
    VALUES (p_ApplicationID, p_NoticeItemID, p_NoticeItemKey, p_UserID, p_Receiver, p_LeadingActorUserID, p_LeadingActor,
        p_LeadingActorUrl, p_RelativeItemID, p_RelativeItemName, p_RelativeItemUrl, p_Subject, p_Body, p_ProcessUrl);
END
GO

-- How a user wants each notice item sent (no row: by private message, not by email)
CREATE TABLE pribenix_UserNoticeSettings (
    UserID INT NOT NULL,
    ItemKey VARCHAR(64) NOT NULL,
    UseEmail TINYINT(1) NOT NULL DEFAULT 0,
    UsePrivateMessage TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (UserID, ItemKey)
)
GO

CREATE PROCEDURE pribenix_UserNoticeSettings_Get(IN p_UserID INT)
BEGIN
    SELECT ItemKey, UseEmail, UsePrivateMessage FROM pribenix_UserNoticeSettings WHERE UserID = p_UserID;
END
GO

-- Activities: activity items (ActivityItemKeys), user activities, friend activities, items a user does not send to friends
CREATE TABLE pribenix_ActivityItems (
    ItemID INT NOT NULL PRIMARY KEY,
    ItemKey VARCHAR(64) NOT NULL,
    ApplicationID INT NOT NULL DEFAULT 0,
    ItemName VARCHAR(128) NOT NULL DEFAULT '',
    UNIQUE KEY IX_pribenix_ActivityItems_ItemKey (ItemKey)
)
GO

CREATE TABLE pribenix_UserActivities (
    ActivityID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApplicationID INT NOT NULL DEFAULT 0,
    ActivityItemID INT NOT NULL,
    LeadingActorUserID INT NOT NULL,
    LeadingActor VARCHAR(64) NOT NULL DEFAULT '',
    RelativeItemID INT NOT NULL DEFAULT 0,
    RelativeItemName VARCHAR(512) NOT NULL DEFAULT '',
    Subject VARCHAR(1024) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_UserActivities_LeadingActorUserID (LeadingActorUserID)
)
GO

CREATE TABLE pribenix_FriendActivities (
    ActivityID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    ApplicationID INT NOT NULL DEFAULT 0,
    ActivityItemID INT NOT NULL,
    LeadingActorUserID INT NOT NULL,
    LeadingActor VARCHAR(64) NOT NULL DEFAULT '',
    RelativeItemID INT NOT NULL DEFAULT 0,
    RelativeItemName VARCHAR(512) NOT NULL DEFAULT '',
    Subject VARCHAR(1024) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_FriendActivities_UserID (UserID)
)
GO

CREATE TABLE pribenix_UserActivityItemsOfNotSending (
    UserID INT NOT NULL,
    ItemKey VARCHAR(64) NOT NULL,
    PRIMARY KEY (UserID, ItemKey)
)
GO

CREATE PROCEDURE pribenix_ActivityItems_Get()
BEGIN
    SELECT ItemID, ItemKey, ApplicationID, ItemName FROM pribenix_ActivityItems ORDER BY ItemID;
END
GO

CREATE PROCEDURE pribenix_UserActivity_Create(IN p_ApplicationID INT, IN p_ActivityItemID INT, IN p_LeadingActorUserID INT,
    IN p_LeadingActor VARCHAR(64), IN p_RelativeItemID INT, IN p_RelativeItemName VARCHAR(512), IN p_Subject VARCHAR(1024),
    IN p_Body LONGTEXT, IN p_IsPublic TINYINT(1))
BEGIN
    INSERT INTO pribenix_UserActivities (ApplicationID, ActivityItemID, LeadingActorUserID, LeadingActor, RelativeItemID, RelativeItemName, Subject, Body, IsPublic)
    VALUES (p_ApplicationID, p_ActivityItemID, p_LeadingActorUserID, p_LeadingActor, p_RelativeItemID, p_RelativeItemName, p_Subject, p_Body, p_IsPublic);
END
GO

CREATE PROCEDURE pribenix_FriendActivity_Create(IN p_UserID INT, IN p_ApplicationID INT, IN p_ActivityItemID INT, IN p_LeadingActorUserID INT,
    IN p_LeadingActor VARCHAR(64), IN p_RelativeItemID INT, IN p_RelativeItemName VARCHAR(512), IN p_Subject VARCHAR(1024),
    IN p_Body LONGTEXT, IN p_IsPublic TINYINT(1))
BEGIN
    INSERT INTO pribenix_FriendActivities (UserID, ApplicationID, ActivityItemID, LeadingActorUserID, LeadingActor, RelativeItemID, RelativeItemName, Subject, Body, IsPublic)
    VALUES (p_UserID, p_ApplicationID, p_ActivityItemID, p_LeadingActorUserID, p_LeadingActor, p_RelativeItemID, p_RelativeItemName, p_Subject, p_Body, p_IsPublic);
END
GO

CREATE PROCEDURE pribenix_UserActivitySettings_Get(IN p_UserID INT)
BEGIN
    SELECT ItemKey FROM pribenix_UserActivityItemsOfNotSending WHERE UserID = p_UserID;
END
GO

-- The friends of a user (table pribenix_Friends (UserID, FriendUserID))
CREATE PROCEDURE pribenix_Activity_GetFriendUserIDs(IN p_UserID INT)
BEGIN
    IF EXISTS (SELECT 1 FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = 'pribenix_Friends') THEN
        SELECT FriendUserID AS UserID FROM pribenix_Friends WHERE UserID = p_UserID;
    ELSE
        SELECT UserID FROM pribenix_Users WHERE 1 = 0;
    END IF;
END
GO

-- Points: point item rules (UserPointItemKeys) and users' point records
CREATE TABLE pribenix_UserPointItemRoles (
    ItemKey VARCHAR(64) NOT NULL PRIMARY KEY,
    ItemName VARCHAR(128) NOT NULL DEFAULT '',
    BasicPoints INT NOT NULL DEFAULT 0,
    ReportPoints INT NOT NULL DEFAULT 0,
    CreditPoints INT NOT NULL DEFAULT 0,
    TradePoints INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE pribenix_UserPointRecords (
    RecordID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    PointItemName VARCHAR(128) NOT NULL DEFAULT '',
    PointCategory INT NOT NULL,
    Points INT NOT NULL,
    Description VARCHAR(512) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_UserPointRecords_UserID (UserID)
)
GO

CREATE PROCEDURE pribenix_UserPointItemRoles_Get()
BEGIN
    SELECT ItemKey, ItemName, BasicPoints, ReportPoints, CreditPoints, TradePoints FROM pribenix_UserPointItemRoles;
END
GO

CREATE PROCEDURE pribenix_UserPointRecord_Create(IN p_UserID INT, IN p_PointItemName VARCHAR(128), IN p_PointCategory INT,
    IN p_Points INT, IN p_Description VARCHAR(512))
BEGIN
    INSERT INTO pribenix_UserPointRecords (UserID, PointItemName, PointCategory, Points, Description)
    VALUES (p_UserID, p_PointItemName, p_PointCategory, p_Points, p_Description);
END
GO

-- Areas: regions for the region drop-downs (AreaServices)
CREATE TABLE pribenix_Areas (
    AreaID INT NOT NULL PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    Name VARCHAR(64) NOT NULL,
    DisplayOrder INT NOT NULL DEFAULT 0,
    KEY IX_pribenix_Areas_ParentID (ParentID)
)
GO

CREATE PROCEDURE pribenix_Areas_Get()
BEGIN
    SELECT AreaID, ParentID, Name FROM pribenix_Areas ORDER BY ParentID, DisplayOrder, AreaID;
END
GO

-- Roles of an application (-1: all roles); person users by role and rank (mass messages)
CREATE PROCEDURE pribenix_Roles_Get(IN p_ApplicationID INT)
BEGIN
    SELECT RoleID, ApplicationID, RoleName, FriendlyRoleName, Description FROM pribenix_Roles WHERE p_ApplicationID = -1 OR ApplicationID = p_ApplicationID ORDER BY RoleID;
END
GO

CREATE PROCEDURE pribenix_PersonUsers_Get(IN p_RoleID INT, IN p_Rank INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (p_PageIndex - 1) * p_PageSize;
    SELECT u.UserID FROM pribenix_Users u
        WHERE u.UserType = 1 AND (p_Rank <= 0 OR u.`Rank` = p_Rank)
          AND (p_RoleID <= 0 OR EXISTS (SELECT 1 FROM pribenix_UsersInRoles ur WHERE ur.UserID = u.UserID AND ur.RoleID = p_RoleID))
        ORDER BY u.UserID LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) AS TotalRecords FROM pribenix_Users u
        WHERE u.UserType = 1 AND (p_Rank <= 0 OR u.`Rank` = p_Rank)
          AND (p_RoleID <= 0 OR EXISTS (SELECT 1 FROM pribenix_UsersInRoles ur WHERE ur.UserID = u.UserID AND ur.RoleID = p_RoleID));
END
GO

-- Private messages: one thread per message, its posts, and each user's inbox and outbox
CREATE TABLE pribenix_PrivateMessages (
    ThreadID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SenderUserID INT NOT NULL,
    Sender VARCHAR(64) NOT NULL DEFAULT '',
    ReceiverUserID INT NOT NULL,
    Receiver VARCHAR(64) NOT NULL DEFAULT '',
    Subject VARCHAR(256) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    MessageType INT NOT NULL DEFAULT 1,
    IsLocked TINYINT(1) NOT NULL DEFAULT 0,
    CreateDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastModified DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

CREATE TABLE pribenix_PrivateMessagePosts (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL,
    ParentPostID INT NOT NULL DEFAULT 0,
    UserID INT NOT NULL,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Subject VARCHAR(256) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_PrivateMessagePosts_ThreadID (ThreadID)
)
GO

CREATE TABLE pribenix_PrivateMessageInbox (
    UserID INT NOT NULL,
    ThreadID INT NOT NULL,
    IsRead TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (UserID, ThreadID)
)
GO

CREATE TABLE pribenix_PrivateMessageOutbox (
    UserID INT NOT NULL,
    ThreadID INT NOT NULL,
    PRIMARY KEY (UserID, ThreadID)
)
GO

CREATE PROCEDURE pribenix_PrivateMessage_Create(IN p_SenderUserID INT, IN p_Sender VARCHAR(64), IN p_ReceiverUserID INT, IN p_Receiver VARCHAR(64),
    IN p_Subject VARCHAR(256), IN p_Body LONGTEXT, IN p_MessageType INT, IN p_IsLocked TINYINT(1), OUT p_ThreadID INT, OUT p_PostID INT)
BEGIN
    INSERT INTO pribenix_PrivateMessages (SenderUserID, Sender, ReceiverUserID, Receiver, Subject, Body, MessageType, IsLocked)
        VALUES (p_SenderUserID, p_Sender, p_ReceiverUserID, p_Receiver, p_Subject, p_Body, p_MessageType, IFNULL(p_IsLocked, 0));
    SET p_ThreadID = LAST_INSERT_ID();
    INSERT INTO pribenix_PrivateMessagePosts (ThreadID, ParentPostID, UserID, Author, Subject, Body)
        VALUES (p_ThreadID, 0, p_SenderUserID, p_Sender, p_Subject, p_Body);
    SET p_PostID = LAST_INSERT_ID();
    INSERT INTO pribenix_PrivateMessageInbox (UserID, ThreadID, IsRead) VALUES (p_ReceiverUserID, p_ThreadID, 0);
    INSERT INTO pribenix_PrivateMessageOutbox (UserID, ThreadID) VALUES (p_SenderUserID, p_ThreadID);
END
GO

CREATE PROCEDURE pribenix_PrivateMessagePost_Create(IN p_ThreadID INT, IN p_ParentPostID INT, IN p_UserID INT, IN p_Author VARCHAR(64),
    IN p_Subject VARCHAR(256), IN p_Body LONGTEXT, IN p_ReceiverUserID INT, OUT p_PostID INT)
BEGIN
    INSERT INTO pribenix_PrivateMessagePosts (ThreadID, ParentPostID, UserID, Author, Subject, Body)
        VALUES (p_ThreadID, p_ParentPostID, p_UserID, p_Author, p_Subject, p_Body);
    SET p_PostID = LAST_INSERT_ID();
    UPDATE pribenix_PrivateMessages SET LastModified = CURRENT_TIMESTAMP(3) WHERE ThreadID = p_ThreadID;
    INSERT INTO pribenix_PrivateMessageInbox (UserID, ThreadID, IsRead) VALUES (p_ReceiverUserID, p_ThreadID, 0)
        ON DUPLICATE KEY UPDATE IsRead = 0;
END
GO

CREATE PROCEDURE pribenix_PrivateMessage_Get(IN p_ThreadID INT)
BEGIN
    SELECT * FROM pribenix_PrivateMessages WHERE ThreadID = p_ThreadID;
    SELECT * FROM pribenix_PrivateMessagePosts WHERE ThreadID = p_ThreadID ORDER BY PostID;
END
GO

CREATE PROCEDURE pribenix_PrivateMessages_GetInbox(IN p_UserID INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(p_PageIndex, 1) - 1) * p_PageSize;
    SELECT m.ThreadID, m.SenderUserID, m.Sender, m.Subject, b.IsRead, m.LastModified
        FROM pribenix_PrivateMessageInbox b JOIN pribenix_PrivateMessages m ON m.ThreadID = b.ThreadID
        WHERE b.UserID = p_UserID ORDER BY m.LastModified DESC, m.ThreadID DESC LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) AS TotalRecords FROM pribenix_PrivateMessageInbox WHERE UserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_PrivateMessages_GetOutbox(IN p_UserID INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(p_PageIndex, 1) - 1) * p_PageSize;
    SELECT m.ThreadID, m.ReceiverUserID, m.Receiver, m.Subject, m.LastModified
        FROM pribenix_PrivateMessageOutbox b JOIN pribenix_PrivateMessages m ON m.ThreadID = b.ThreadID
        WHERE b.UserID = p_UserID ORDER BY m.LastModified DESC, m.ThreadID DESC LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) AS TotalRecords FROM pribenix_PrivateMessageOutbox WHERE UserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_PrivateMessages_GetNoReadCount(IN p_UserID INT, OUT p_NoReadCount INT)
BEGIN
    SELECT COUNT(*) INTO p_NoReadCount FROM pribenix_PrivateMessageInbox WHERE UserID = p_UserID AND IsRead = 0;
END
GO

CREATE PROCEDURE pribenix_PrivateMessage_SetReadFlag(IN p_UserID INT, IN p_ThreadID INT, IN p_IsRead TINYINT(1))
BEGIN
    UPDATE pribenix_PrivateMessageInbox SET IsRead = p_IsRead WHERE UserID = p_UserID AND ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_PrivateMessage_DeleteFromBox(IN p_UserID INT, IN p_ThreadID INT, IN p_IsInbox TINYINT(1))
BEGIN
    IF p_IsInbox THEN
        DELETE FROM pribenix_PrivateMessageInbox WHERE UserID = p_UserID AND ThreadID = p_ThreadID;
    ELSE
        DELETE FROM pribenix_PrivateMessageOutbox WHERE UserID = p_UserID AND ThreadID = p_ThreadID;
    END IF;
END
GO

-- Impeach (abuse) reports
CREATE TABLE pribenix_ImpeachReports (
    ReportID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ReporterUserID INT NOT NULL DEFAULT 0,
    Reporter VARCHAR(64) NOT NULL DEFAULT '',
    OriginalUrl VARCHAR(512) NOT NULL DEFAULT '',
    Remark VARCHAR(1024) NOT NULL DEFAULT '',
    IsCompleted TINYINT(1) NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

-- p_CompletedFirst: -1 newest first; 1 completed reports first; 0 uncompleted reports first
CREATE PROCEDURE pribenix_ImpeachReports_Get(IN p_CompletedFirst INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(p_PageIndex, 1) - 1) * p_PageSize;
    SELECT * FROM pribenix_ImpeachReports
        ORDER BY CASE WHEN p_CompletedFirst = 1 THEN -IsCompleted WHEN p_CompletedFirst = 0 THEN IsCompleted ELSE 0 END,
            DateCreated DESC, ReportID DESC
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) AS TotalRecords FROM pribenix_ImpeachReports;
END
GO

CREATE PROCEDURE pribenix_ImpeachReport_Delete(IN p_ReportID INT)
BEGIN
    DELETE FROM pribenix_ImpeachReports WHERE ReportID = p_ReportID;
END
GO

CREATE PROCEDURE pribenix_ImpeachReport_UpdateStatus(IN p_ReportID INT, IN p_IsCompleted TINYINT(1))
BEGIN
    UPDATE pribenix_ImpeachReports SET IsCompleted = p_IsCompleted WHERE ReportID = p_ReportID;
END
GO

-- T-SQL's SCOPE_IDENTITY(), which text batches of ConvertHandle.ashx use after an INSERT
CREATE FUNCTION SCOPE_IDENTITY() RETURNS INT
    RETURN LAST_INSERT_ID()
GO

-- Email queue (Emails.EnqueuEmail)
CREATE TABLE pribenix_EmailQueue (
    EmailID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    MailFrom VARCHAR(512) NOT NULL DEFAULT '',
    MailTo LONGTEXT NOT NULL,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    IsBodyHtml TINYINT(1) NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

CREATE PROCEDURE pribenix_EmailQueue_Enqueue(IN p_MailFrom VARCHAR(512), IN p_MailTo LONGTEXT, IN p_Subject VARCHAR(512),
    IN p_Body LONGTEXT, IN p_IsBodyHtml TINYINT(1))
BEGIN
    INSERT INTO pribenix_EmailQueue (MailFrom, MailTo, Subject, Body, IsBodyHtml) VALUES (p_MailFrom, p_MailTo, p_Subject, p_Body, p_IsBodyHtml);
END
GO

-- ===== ApplicationSupport and Club =====

-- Site categories: one tree per application. Action: 1 create, 2 update, 4 delete (DataProviderAction).
CREATE TABLE pribenix_SiteCategories (
    CategoryID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    ApplicationID INT NOT NULL,
    CategoryName VARCHAR(128) NOT NULL DEFAULT '',
    Description VARCHAR(512) NOT NULL DEFAULT '',
    DisplayOrder INT NOT NULL DEFAULT 0,
    Depth INT NOT NULL DEFAULT 0,
    ChildCount INT NOT NULL DEFAULT 0,
    ItemCount INT NOT NULL DEFAULT 0,
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    KEY IX_pribenix_SiteCategories_ApplicationID (ApplicationID)
)
GO

CREATE PROCEDURE pribenix_SiteCategory_CreateUpdateDelete(IN p_Action INT, INOUT p_CategoryID INT, IN p_ParentID INT, IN p_ItemCount INT,
    IN p_ApplicationID INT, IN p_CategoryName VARCHAR(128), IN p_Description VARCHAR(512), IN p_DisplayOrder INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    DECLARE v_ParentID INT DEFAULT 0;
    DECLARE v_Depth INT DEFAULT 0;
    IF p_Action = 1 THEN
        SET v_ParentID = IFNULL(p_ParentID, 0);
        IF v_ParentID > 0 THEN
            SELECT Depth + 1 INTO v_Depth FROM pribenix_SiteCategories WHERE CategoryID = v_ParentID;
        END IF;
        INSERT INTO pribenix_SiteCategories (ParentID, ApplicationID, CategoryName, Description, DisplayOrder, Depth, PropertyNames, PropertyValues)
            VALUES (v_ParentID, p_ApplicationID, p_CategoryName, IFNULL(p_Description, ''), IFNULL(p_DisplayOrder, 0), v_Depth, p_PropertyNames, p_PropertyValues);
        SET p_CategoryID = LAST_INSERT_ID();
        UPDATE pribenix_SiteCategories SET ChildCount = ChildCount + 1 WHERE CategoryID = v_ParentID;
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_SiteCategories SET CategoryName = p_CategoryName, Description = IFNULL(p_Description, ''),
            DisplayOrder = IFNULL(p_DisplayOrder, 0), ItemCount = IFNULL(p_ItemCount, ItemCount),
            PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
            WHERE CategoryID = p_CategoryID;
    ELSEIF p_Action = 4 THEN
        SELECT ParentID INTO v_ParentID FROM pribenix_SiteCategories WHERE CategoryID = p_CategoryID;
        DELETE FROM pribenix_SiteCategories WHERE CategoryID = p_CategoryID;
        UPDATE pribenix_SiteCategories SET ChildCount = ChildCount - 1 WHERE CategoryID = v_ParentID AND ChildCount > 0;
    END IF;
END
GO

-- Merge: the children and item count of the first category go to the second, then the first is deleted
-- (the applications' modules move their items on the BeforeSiteCategoryMerge event; the C# sets the depths).
CREATE PROCEDURE pribenix_SiteCategory_Merge(IN p_fromCategoryID INT, IN p_toCategoryID INT)
BEGIN
    DECLARE v_ParentID INT DEFAULT 0;
    DECLARE v_ChildCount INT DEFAULT 0;
    DECLARE v_ItemCount INT DEFAULT 0;
    SELECT ParentID, ChildCount, ItemCount INTO v_ParentID, v_ChildCount, v_ItemCount
        FROM pribenix_SiteCategories WHERE CategoryID = p_fromCategoryID;
    UPDATE pribenix_SiteCategories SET ParentID = p_toCategoryID WHERE ParentID = p_fromCategoryID;
    UPDATE pribenix_SiteCategories SET ChildCount = ChildCount + v_ChildCount, ItemCount = ItemCount + v_ItemCount
        WHERE CategoryID = p_toCategoryID;
    DELETE FROM pribenix_SiteCategories WHERE CategoryID = p_fromCategoryID;
    UPDATE pribenix_SiteCategories SET ChildCount = ChildCount - 1 WHERE CategoryID = v_ParentID AND ChildCount > 0;
END
GO

-- Move: the first category becomes a child of the second (0 = a root category); the C# sets the depths.
CREATE PROCEDURE pribenix_SiteCategory_Move(IN p_fromCategoryID INT, IN p_toCategoryID INT)
BEGIN
    DECLARE v_ParentID INT DEFAULT 0;
    SELECT ParentID INTO v_ParentID FROM pribenix_SiteCategories WHERE CategoryID = p_fromCategoryID;
    IF v_ParentID <> p_toCategoryID THEN
        UPDATE pribenix_SiteCategories SET ParentID = p_toCategoryID WHERE CategoryID = p_fromCategoryID;
        UPDATE pribenix_SiteCategories SET ChildCount = ChildCount - 1 WHERE CategoryID = v_ParentID AND ChildCount > 0;
        UPDATE pribenix_SiteCategories SET ChildCount = ChildCount + 1 WHERE CategoryID = p_toCategoryID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_SiteCategory_UpdateDepth(IN p_CategoryID INT, IN p_Depth INT)
BEGIN
    UPDATE pribenix_SiteCategories SET Depth = p_Depth WHERE CategoryID = p_CategoryID;
END
GO

CREATE PROCEDURE pribenix_SiteCategories_Get(IN p_ApplicationID INT, OUT p_MaxDepth INT)
BEGIN
    SELECT CategoryID, ParentID, ApplicationID, CategoryName, Description, DisplayOrder, Depth, ChildCount, ItemCount, PropertyNames, PropertyValues
        FROM pribenix_SiteCategories WHERE ApplicationID = p_ApplicationID ORDER BY DisplayOrder, CategoryID;
    SELECT MAX(Depth) INTO p_MaxDepth FROM pribenix_SiteCategories WHERE ApplicationID = p_ApplicationID;
END
GO

-- Temporary attachments (uploaded before the item they belong to is saved)
CREATE TABLE pribenix_TemporaryAttachments (
    AttachmentID CHAR(36) NOT NULL PRIMARY KEY,
    UserID INT NOT NULL,
    ApplicationID INT NOT NULL,
    SectionID INT NOT NULL DEFAULT 0,
    FileName VARCHAR(512) NOT NULL,
    FriendlyFileName VARCHAR(512) NOT NULL DEFAULT '',
    ContentType VARCHAR(64) NOT NULL DEFAULT '',
    ContentSize INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_TemporaryAttachments_User (UserID, ApplicationID, SectionID)
)
GO

CREATE PROCEDURE pribenix_TemporaryAttachment_Create(IN p_AttachmentID CHAR(36), IN p_UserID INT, IN p_ApplicationID INT, IN p_SectionID INT,
    IN p_FileName VARCHAR(512), IN p_FriendlyFileName VARCHAR(512), IN p_ContentType VARCHAR(64), IN p_ContentSize INT, IN p_Height INT, IN p_Width INT)
BEGIN
    INSERT INTO pribenix_TemporaryAttachments (AttachmentID, UserID, ApplicationID, SectionID, FileName, FriendlyFileName, ContentType, ContentSize, Height, Width)
        VALUES (p_AttachmentID, p_UserID, p_ApplicationID, p_SectionID, p_FileName, IFNULL(p_FriendlyFileName, ''), IFNULL(p_ContentType, ''), p_ContentSize, p_Height, p_Width);
END
GO

CREATE PROCEDURE pribenix_TemporaryAttachment_Delete(IN p_AttachmentID CHAR(36))
BEGIN
    DELETE FROM pribenix_TemporaryAttachments WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_TemporaryAttachment_Get(IN p_AttachmentID CHAR(36))
BEGIN
    SELECT * FROM pribenix_TemporaryAttachments WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_TemporaryAttachments_Get(IN p_UserID INT, IN p_ApplicationID INT, IN p_SectionID INT)
BEGIN
    SELECT * FROM pribenix_TemporaryAttachments WHERE UserID = p_UserID AND ApplicationID = p_ApplicationID AND SectionID = p_SectionID
        ORDER BY DateCreated;
END
GO

CREATE PROCEDURE pribenix_TemporaryAttachments_GetBeforeDays(IN p_Days INT)
BEGIN
    SELECT * FROM pribenix_TemporaryAttachments WHERE DateCreated < NOW(3) - INTERVAL p_Days DAY;
END
GO

-- Clubs (made in the database: no screen creates one), their members and visits.
-- AuditingStatus: AuditingStatuses (20 pending, 40 approved); MemberRole: 1 member, 2 manager, 3 owner; Status: 1 approved.
CREATE TABLE pribenix_Clubs (
    ClubID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ClubName VARCHAR(128) NOT NULL,
    DomainName VARCHAR(64) NOT NULL,
    OwnerUserID INT NOT NULL DEFAULT 0,
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    IsEnabled TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NOT NULL DEFAULT 40,
    ForumGroupOption INT NOT NULL DEFAULT 0,
    Points INT NOT NULL DEFAULT 0,
    HitTimes INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    UNIQUE KEY IX_pribenix_Clubs_DomainName (DomainName)
)
GO

CREATE TABLE pribenix_ClubMembers (
    ClubID INT NOT NULL,
    UserID INT NOT NULL,
    MemberRole INT NOT NULL DEFAULT 1,
    Status INT NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastVisitTime DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (ClubID, UserID)
)
GO

CREATE TABLE pribenix_ClubApplicationSettings (
    ClubID INT NOT NULL,
    ApplicationID INT NOT NULL,
    DisplayInClubDomain TINYINT(1) NOT NULL DEFAULT 1,
    DisplayNameInClubDomain VARCHAR(64) NOT NULL DEFAULT '',
    ItemCount INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ClubID, ApplicationID)
)
GO

CREATE PROCEDURE pribenix_Club_Get(IN p_ClubID INT, IN p_DomainName VARCHAR(64))
BEGIN
    IF p_ClubID > 0 THEN
        SELECT * FROM pribenix_Clubs WHERE ClubID = p_ClubID;
    ELSE
        SELECT * FROM pribenix_Clubs WHERE DomainName = p_DomainName;
    END IF;
END
GO

-- Clubs of a query (owner, member, public, auditing status for display, name), by points; then the count.
-- An auditing status for display ending in 9 (19, 29) means "greater than", the others "equal to"; 0 means all.
CREATE PROCEDURE pribenix_Clubs_Get(IN p_ClubOwnerUserID INT, IN p_ActorUserID INT, IN p_IsPublic TINYINT(1), IN p_AuditingStatus INT,
    IN p_ClubNameFilter VARCHAR(64), IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT C.* FROM pribenix_Clubs C
        WHERE (p_ClubOwnerUserID <= 0 OR C.OwnerUserID = p_ClubOwnerUserID)
          AND (p_ActorUserID <= 0 OR EXISTS (SELECT 1 FROM pribenix_ClubMembers M WHERE M.ClubID = C.ClubID AND M.UserID = p_ActorUserID AND M.Status = 1))
          AND (p_IsPublic IS NULL OR C.IsPublic = p_IsPublic)
          AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND C.AuditingStatus > p_AuditingStatus)
               OR (p_AuditingStatus % 10 <> 9 AND C.AuditingStatus = p_AuditingStatus))
          AND (IFNULL(p_ClubNameFilter, '') = '' OR C.ClubName LIKE CONCAT('%', p_ClubNameFilter, '%'))
        ORDER BY C.Points DESC, C.ClubID DESC
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_Clubs C
        WHERE (p_ClubOwnerUserID <= 0 OR C.OwnerUserID = p_ClubOwnerUserID)
          AND (p_ActorUserID <= 0 OR EXISTS (SELECT 1 FROM pribenix_ClubMembers M WHERE M.ClubID = C.ClubID AND M.UserID = p_ActorUserID AND M.Status = 1))
          AND (p_IsPublic IS NULL OR C.IsPublic = p_IsPublic)
          AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND C.AuditingStatus > p_AuditingStatus)
               OR (p_AuditingStatus % 10 <> 9 AND C.AuditingStatus = p_AuditingStatus))
          AND (IFNULL(p_ClubNameFilter, '') = '' OR C.ClubName LIKE CONCAT('%', p_ClubNameFilter, '%'));
END
GO

-- A visit to a club's space: its hit count goes up, and a visiting member's last visit time is set.
CREATE PROCEDURE pribenix_ClubVisit_Create(IN p_ClubID INT, IN p_VisitorUserID INT)
BEGIN
    UPDATE pribenix_Clubs SET HitTimes = HitTimes + 1 WHERE ClubID = p_ClubID;
    IF p_VisitorUserID > 0 THEN
        UPDATE pribenix_ClubMembers SET LastVisitTime = NOW(3) WHERE ClubID = p_ClubID AND UserID = p_VisitorUserID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ClubMember_Get(IN p_ClubID INT, IN p_UserID INT)
BEGIN
    SELECT * FROM pribenix_ClubMembers WHERE ClubID = p_ClubID AND UserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_ClubMembers_Get(IN p_ClubID INT, IN p_Status INT, IN p_MemberRole INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT * FROM pribenix_ClubMembers
        WHERE ClubID = p_ClubID AND (p_Status IS NULL OR Status = p_Status) AND (p_MemberRole IS NULL OR MemberRole = p_MemberRole)
        ORDER BY LastVisitTime DESC
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_ClubMembers
        WHERE ClubID = p_ClubID AND (p_Status IS NULL OR Status = p_Status) AND (p_MemberRole IS NULL OR MemberRole = p_MemberRole);
END
GO

CREATE PROCEDURE pribenix_ClubApplicationSettingss_Get(IN p_ClubID INT)
BEGIN
    SELECT * FROM pribenix_ClubApplicationSettings WHERE ClubID = p_ClubID;
END
GO

CREATE PROCEDURE pribenix_ClubApplicationSettings_Update(IN p_ClubID INT, IN p_ApplicationID INT, IN p_DisplayInClubDomain TINYINT(1),
    IN p_DisplayNameInClubDomain VARCHAR(64), IN p_ItemCount INT)
BEGIN
    INSERT INTO pribenix_ClubApplicationSettings (ClubID, ApplicationID, DisplayInClubDomain, DisplayNameInClubDomain, ItemCount)
        VALUES (p_ClubID, p_ApplicationID, p_DisplayInClubDomain, IFNULL(p_DisplayNameInClubDomain, ''), IFNULL(p_ItemCount, 0))
        ON DUPLICATE KEY UPDATE DisplayInClubDomain = p_DisplayInClubDomain, DisplayNameInClubDomain = IFNULL(p_DisplayNameInClubDomain, ''),
            ItemCount = IFNULL(p_ItemCount, 0);
END
GO

-- Privacy settings of users (Privacys.Validate): PrivacyLevel 0 everyone, 1 signed-in users, 2 only the user; an item without a row is public.
CREATE TABLE pribenix_UserPrivacySettings (
    UserID INT NOT NULL,
    ItemKey VARCHAR(64) NOT NULL,
    PrivacyLevel INT NOT NULL DEFAULT 0,
    PRIMARY KEY (UserID, ItemKey)
)
GO

CREATE PROCEDURE pribenix_UserPrivacySettings_Get(IN p_UserID INT)
BEGIN
    SELECT ItemKey, PrivacyLevel FROM pribenix_UserPrivacySettings WHERE UserID = p_UserID;
END
GO

-- Forum section groups, as far as the club space needs them (ClubDomainViewPage sends a club without a group of the
-- club domain, PresentAreaID 3, to its channel group): owner to group, and one group.
CREATE TABLE pribenix_ForumSectionGroups (
    GroupID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerID INT NOT NULL DEFAULT 0,
    GroupName VARCHAR(128) NOT NULL DEFAULT '',
    PresentAreaID INT NOT NULL,
    ThreadCount INT NOT NULL DEFAULT 0,
    PostCount INT NOT NULL DEFAULT 0,
    DisplayOrder INT NOT NULL DEFAULT 0,
    KEY IX_pribenix_ForumSectionGroups_Owner (PresentAreaID, OwnerID)
)
GO

CREATE PROCEDURE pribenix_ForumSectionGroups_GetOwnerIDs(IN p_PresentAreaID INT)
BEGIN
    SELECT OwnerID, GroupID FROM pribenix_ForumSectionGroups WHERE PresentAreaID = p_PresentAreaID;
END
GO

CREATE PROCEDURE pribenix_ForumSectionGroup_Get(IN p_GroupID INT)
BEGIN
    SELECT * FROM pribenix_ForumSectionGroups WHERE GroupID = p_GroupID;
END
GO

-- ===== Gallery =====
-- 相册(Gallery, ApplicationID 112): 用户相册、照片、评论、标签、相簿、EXIF、评分、圈子推荐

CREATE TABLE pribenix_PhotoSections (
    OwnerUserID INT NOT NULL PRIMARY KEY,
    SectionName VARCHAR(512) NOT NULL DEFAULT '',
    Description VARCHAR(2000) NOT NULL DEFAULT '',
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    EnableSearch TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    MostRecentPostDate DATETIME(3) NULL,
    PhotoCount INT NOT NULL DEFAULT 0,
    CommentCount INT NOT NULL DEFAULT 0,
    Points INT NOT NULL DEFAULT 0,
    HitTimes INT NOT NULL DEFAULT 0,
    WeekHitTimes INT NOT NULL DEFAULT 0,
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT ''
)
GO

CREATE TABLE pribenix_Photos (
    ThreadID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerUserID INT NOT NULL,
    UserCategoryID INT NOT NULL DEFAULT 0,
    SiteCategoryID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastRepliedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    Password VARCHAR(64) NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    IsLocked TINYINT(1) NOT NULL DEFAULT 0,
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    StickyDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    HitTimes INT NOT NULL DEFAULT 0,
    CommentCount INT NOT NULL DEFAULT 0,
    RssViewTimes INT NOT NULL DEFAULT 0,
    RatingSum INT NOT NULL DEFAULT 0,
    TotalRatings INT NOT NULL DEFAULT 0,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL DEFAULT '',
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    FileName VARCHAR(512) NOT NULL DEFAULT '',
    ContentType VARCHAR(64) NOT NULL DEFAULT '',
    ContentSize INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_Photos_OwnerUserID (OwnerUserID)
)
GO

CREATE TABLE pribenix_PhotoComments (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    ThreadID INT NOT NULL,
    OwnerUserID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL DEFAULT '',
    IsApproved TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NOT NULL DEFAULT 40,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_PhotoComments_ThreadID (ThreadID)
)
GO

CREATE TABLE pribenix_PhotoUserTags (
    TagID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    TagName VARCHAR(64) NOT NULL,
    ItemCount INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UNIQUE KEY IX_pribenix_PhotoUserTags_UserTag (UserID, TagName)
)
GO

CREATE TABLE pribenix_PhotosInUserTags (
    ItemID INT NOT NULL,
    TagID INT NOT NULL,
    PRIMARY KEY (ItemID, TagID)
)
GO

CREATE TABLE pribenix_PhotoSiteTags (
    TagName VARCHAR(64) NOT NULL PRIMARY KEY,
    ItemCount INT NOT NULL DEFAULT 0,
    UserCount INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

CREATE TABLE pribenix_PhotoUserCategories (
    CategoryID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    CategoryName VARCHAR(128) NOT NULL DEFAULT '',
    Description VARCHAR(512) NOT NULL DEFAULT '',
    DisplayOrder INT NOT NULL DEFAULT 0,
    ItemCount INT NOT NULL DEFAULT 0,
    MostRecentUpdateDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    FeatureItemID INT NOT NULL DEFAULT 0,
    KEY IX_pribenix_PhotoUserCategories_UserID (UserID)
)
GO

CREATE TABLE pribenix_PhotoMetaData (
    ThreadID INT NOT NULL,
    MetaKey VARCHAR(256) NOT NULL,
    MetaType VARCHAR(256) NOT NULL DEFAULT '',
    MetaValue LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_PhotoMetaData_ThreadID (ThreadID)
)
GO

CREATE TABLE pribenix_PhotoRatings (
    ThreadID INT NOT NULL,
    UserID INT NOT NULL,
    Rate INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (ThreadID, UserID)
)
GO

CREATE TABLE pribenix_ClubCommendPhotos (
    CommendID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL,
    ClubID INT NOT NULL,
    Commender VARCHAR(256) NOT NULL DEFAULT '',
    CommenderUserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    AuthorUserID INT NOT NULL DEFAULT 0,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    ClubApplicationCommendStatus INT NOT NULL DEFAULT 0,
    AuditingStatus INT NOT NULL DEFAULT 40,
    CommendedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT ''
)
GO

-- 相册: 创建(1)、更新(2)、删除(4)
CREATE PROCEDURE pribenix_PhotoSection_CreateUpdateDelete(IN p_Action INT, IN p_OwnerUserID INT, IN p_SectionName VARCHAR(512),
    IN p_Description VARCHAR(2000), IN p_IsActive TINYINT(1), IN p_EnableSearch TINYINT(1), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT IGNORE INTO pribenix_PhotoSections (OwnerUserID, SectionName, Description, IsActive, EnableSearch, PropertyNames, PropertyValues)
            VALUES (p_OwnerUserID, IFNULL(p_SectionName, ''), IFNULL(p_Description, ''), IFNULL(p_IsActive, 1), IFNULL(p_EnableSearch, 1),
                IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_PhotoSections SET SectionName = IFNULL(p_SectionName, ''), Description = IFNULL(p_Description, ''),
            IsActive = IFNULL(p_IsActive, 1), EnableSearch = IFNULL(p_EnableSearch, 1),
            PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, '')
            WHERE OwnerUserID = p_OwnerUserID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_PhotoSections WHERE OwnerUserID = p_OwnerUserID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoSection_Get(IN p_OwnerUserID VARCHAR(256))
BEGIN
    SELECT * FROM pribenix_PhotoSections WHERE OwnerUserID = CAST(p_OwnerUserID AS SIGNED);
END
GO

-- 按 C# 拼出的查询取一页的 ID, 存入临时表 tmp_GalleryIDs(RowNo 为排序序号)
CREATE PROCEDURE pribenix_gallery_FillIDs(IN p_sqlPopulate LONGTEXT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_GalleryIDs;
    CREATE TEMPORARY TABLE tmp_GalleryIDs (RowNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, ItemID INT NOT NULL);
    SET @gallery_sql = CONCAT('INSERT INTO tmp_GalleryIDs (ItemID) ', tsql_to_maria(p_sqlPopulate));
    PREPARE gallery_stmt FROM @gallery_sql;
    EXECUTE gallery_stmt;
    DEALLOCATE PREPARE gallery_stmt;
END
GO

-- 返回计数查询的结果(一行一列)
CREATE PROCEDURE pribenix_gallery_Count(IN p_sqlCount LONGTEXT)
BEGIN
    SET @gallery_sql = tsql_to_maria(p_sqlCount);
    PREPARE gallery_stmt FROM @gallery_sql;
    EXECUTE gallery_stmt;
    DEALLOCATE PREPARE gallery_stmt;
END
GO

CREATE PROCEDURE pribenix_PhotoSections_Get(IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1), IN p_SqlPopulate LONGTEXT,
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_gallery_FillIDs(p_SqlPopulate);
    SELECT S.* FROM tmp_GalleryIDs I JOIN pribenix_PhotoSections S ON S.OwnerUserID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        CALL pribenix_gallery_Count(p_sqlCount);
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoSectionView_Add(IN p_ItemID INT, IN p_WebViewCount INT)
BEGIN
    UPDATE pribenix_PhotoSections SET HitTimes = HitTimes + p_WebViewCount, WeekHitTimes = WeekHitTimes + p_WebViewCount
        WHERE OwnerUserID = p_ItemID;
END
GO

CREATE PROCEDURE pribenix_PhotoView_Add(IN p_ItemID INT, IN p_RssViewCount INT, IN p_WebViewCount INT)
BEGIN
    UPDATE pribenix_Photos SET HitTimes = HitTimes + IFNULL(p_WebViewCount, 0), RssViewTimes = RssViewTimes + IFNULL(p_RssViewCount, 0)
        WHERE ThreadID = p_ItemID;
END
GO

-- 重新统计用户相册与相簿的照片数
CREATE PROCEDURE pribenix_gallery_UpdateCounts(IN p_OwnerUserID INT)
BEGIN
    UPDATE pribenix_PhotoSections S SET
        PhotoCount = (SELECT COUNT(*) FROM pribenix_Photos T WHERE T.OwnerUserID = S.OwnerUserID),
        CommentCount = (SELECT COUNT(*) FROM pribenix_PhotoComments C WHERE C.OwnerUserID = S.OwnerUserID),
        MostRecentPostDate = (SELECT MAX(T.PostDate) FROM pribenix_Photos T WHERE T.OwnerUserID = S.OwnerUserID)
        WHERE S.OwnerUserID = p_OwnerUserID;
    UPDATE pribenix_PhotoUserCategories C SET
        ItemCount = (SELECT COUNT(*) FROM pribenix_Photos T WHERE T.UserCategoryID = C.CategoryID)
        WHERE C.UserID = p_OwnerUserID;
END
GO

CREATE PROCEDURE pribenix_Photo_CreateUpdate(IN p_Action INT, IN p_UpdateSectionStatistics TINYINT(1), INOUT p_ThreadID INT,
    IN p_OwnerUserID INT, IN p_UserCategoryID INT, IN p_SiteCategoryID INT, IN p_Author VARCHAR(256), IN p_IsPublic TINYINT(1),
    IN p_Password VARCHAR(64), IN p_AuditingStatus INT, IN p_IsLocked TINYINT(1), IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT,
    IN p_StickyDate DATETIME(3), IN p_Subject VARCHAR(512), IN p_Body LONGTEXT, IN p_ContentType VARCHAR(64), IN p_ContentSize INT,
    IN p_Height INT, IN p_Width INT, IN p_FileName VARCHAR(512), IN p_UserHostAddress VARCHAR(64),
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_Photos (OwnerUserID, UserCategoryID, SiteCategoryID, Author, IsPublic, Password, AuditingStatus, IsLocked,
            IsEssential, SpecialOrder, StickyDate, Subject, Body, ContentType, ContentSize, Height, Width, FileName, UserHostAddress,
            PropertyNames, PropertyValues)
        VALUES (p_OwnerUserID, IFNULL(p_UserCategoryID, 0), IFNULL(p_SiteCategoryID, 0), IFNULL(p_Author, ''), IFNULL(p_IsPublic, 1),
            IFNULL(p_Password, ''), IFNULL(p_AuditingStatus, 40), IFNULL(p_IsLocked, 0), IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0),
            IFNULL(p_StickyDate, NOW(3)), IFNULL(p_Subject, ''), IFNULL(p_Body, ''), IFNULL(p_ContentType, ''), IFNULL(p_ContentSize, 0),
            IFNULL(p_Height, 0), IFNULL(p_Width, 0), IFNULL(p_FileName, ''), IFNULL(p_UserHostAddress, ''),
            IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
        SET p_ThreadID = LAST_INSERT_ID();
    ELSE
        UPDATE pribenix_Photos SET OwnerUserID = p_OwnerUserID, UserCategoryID = IFNULL(p_UserCategoryID, 0),
            SiteCategoryID = IFNULL(p_SiteCategoryID, 0), Author = IFNULL(p_Author, ''), IsPublic = IFNULL(p_IsPublic, 1),
            Password = IFNULL(p_Password, ''), AuditingStatus = IFNULL(p_AuditingStatus, 40), IsLocked = IFNULL(p_IsLocked, 0),
            IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0), StickyDate = IFNULL(p_StickyDate, NOW(3)),
            Subject = IFNULL(p_Subject, ''), Body = IFNULL(p_Body, ''), ContentType = IFNULL(p_ContentType, ''),
            ContentSize = IFNULL(p_ContentSize, 0), Height = IFNULL(p_Height, 0), Width = IFNULL(p_Width, 0),
            FileName = IFNULL(p_FileName, ''), UserHostAddress = IFNULL(p_UserHostAddress, ''),
            PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, '')
            WHERE ThreadID = p_ThreadID;
    END IF;
    IF p_UpdateSectionStatistics = 1 THEN
        CALL pribenix_gallery_UpdateCounts(p_OwnerUserID);
    END IF;
END
GO

CREATE PROCEDURE pribenix_Photo_Get(IN p_ThreadID INT, IN p_IsPublicFilter TINYINT(1), IN p_IncludeTags TINYINT(1))
BEGIN
    SELECT * FROM pribenix_Photos WHERE ThreadID = p_ThreadID AND (p_IsPublicFilter = 0 OR IsPublic = 1);
    IF p_IncludeTags = 1 THEN
        SELECT Tag.*, Item.ItemID, Item.ItemID AS ThreadID FROM pribenix_PhotosInUserTags Item
            JOIN pribenix_PhotoUserTags Tag ON Tag.TagID = Item.TagID WHERE Item.ItemID = p_ThreadID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_Photos_Get(IN p_sqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT, IN p_IncludeTags TINYINT(1))
BEGIN
    CALL pribenix_gallery_FillIDs(p_sqlPopulate);
    DELETE FROM tmp_GalleryIDs WHERE RowNo <= p_PageIndex * p_PageSize OR RowNo > (p_PageIndex + 1) * p_PageSize;
    SELECT T.* FROM tmp_GalleryIDs I JOIN pribenix_Photos T ON T.ThreadID = I.ItemID ORDER BY I.RowNo;
    IF p_IncludeTags = 1 THEN
        SELECT Tag.*, Item.ItemID, Item.ItemID AS ThreadID FROM pribenix_PhotosInUserTags Item
            JOIN pribenix_PhotoUserTags Tag ON Tag.TagID = Item.TagID
            WHERE Item.ItemID IN (SELECT ItemID FROM tmp_GalleryIDs);
    END IF;
    IF p_returnRecordCount = 1 THEN
        CALL pribenix_gallery_Count(p_sqlCount);
    END IF;
END
GO

CREATE PROCEDURE pribenix_GetPreviousThreadCount_Get(IN p_sqlCount LONGTEXT)
BEGIN
    CALL pribenix_gallery_Count(p_sqlCount);
END
GO

-- 照片在(不分页)查询结果中的序号, 从 1 开始; 不在结果中时为 0
CREATE PROCEDURE pribenix_Photo_GetSortOrder(IN p_ThreadID INT, IN p_sqlPopulate LONGTEXT)
BEGIN
    CALL pribenix_gallery_FillIDs(p_sqlPopulate);
    SELECT CAST(IFNULL((SELECT MIN(RowNo) FROM tmp_GalleryIDs WHERE ItemID = p_ThreadID), 0) AS INT) AS SortOrder;
END
GO

CREATE PROCEDURE pribenix_Photo_Delete(IN p_ThreadID INT)
BEGIN
    DECLARE v_OwnerUserID INT;
    SELECT OwnerUserID INTO v_OwnerUserID FROM pribenix_Photos WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_PhotoUserTags SET ItemCount = ItemCount - 1
        WHERE TagID IN (SELECT TagID FROM pribenix_PhotosInUserTags WHERE ItemID = p_ThreadID) AND ItemCount > 0;
    DELETE FROM pribenix_PhotosInUserTags WHERE ItemID = p_ThreadID;
    DELETE FROM pribenix_PhotoComments WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_PhotoMetaData WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_PhotoRatings WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_ClubCommendPhotos WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_Photos WHERE ThreadID = p_ThreadID;
    CALL pribenix_gallery_UpdateCounts(v_OwnerUserID);
END
GO

CREATE PROCEDURE pribenix_PhotoIDs_GetByOwnerID(IN p_OwnerUserID INT)
BEGIN
    SELECT ThreadID FROM pribenix_Photos WHERE OwnerUserID = p_OwnerUserID;
END
GO

CREATE PROCEDURE pribenix_Photo_UpdateAuditingStatus(IN p_ThreadID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_Photos SET AuditingStatus = p_AuditingStatus WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_Photo_UpdateSiteCategory(IN p_ThreadID INT, IN p_SiteCategoryID INT)
BEGIN
    UPDATE pribenix_Photos SET SiteCategoryID = p_SiteCategoryID WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_Photo_SetSticky(IN p_ThreadID INT, IN p_SpecialOrder INT)
BEGIN
    UPDATE pribenix_Photos SET SpecialOrder = p_SpecialOrder, StickyDate = NOW(3) WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_Photo_SetEssential(IN p_ThreadID INT, IN p_IsEssential TINYINT(1))
BEGIN
    UPDATE pribenix_Photos SET IsEssential = p_IsEssential WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_Photo_UpdateSiteCategoryByCategoryID(IN p_fromSiteCategoryID INT, IN p_toSiteCategoryID INT)
BEGIN
    UPDATE pribenix_Photos SET SiteCategoryID = p_toSiteCategoryID WHERE SiteCategoryID = p_fromSiteCategoryID;
END
GO

-- 删除用户时把其照片与评论转给 p_ReassignUserName
CREATE PROCEDURE pribenix_Photo_DeleteUserAndReassignContent(IN p_UserID INT, IN p_ReassignUserName VARCHAR(64))
BEGIN
    DECLARE v_ReassignUserID INT DEFAULT 0;
    SELECT UserID INTO v_ReassignUserID FROM pribenix_Users WHERE UserName = p_ReassignUserName;
    IF v_ReassignUserID > 0 THEN
        INSERT IGNORE INTO pribenix_PhotoSections (OwnerUserID, SectionName) VALUES (v_ReassignUserID, p_ReassignUserName);
        UPDATE pribenix_Photos SET OwnerUserID = v_ReassignUserID, Author = p_ReassignUserName, UserCategoryID = 0
            WHERE OwnerUserID = p_UserID;
        UPDATE pribenix_PhotoComments SET OwnerUserID = v_ReassignUserID WHERE OwnerUserID = p_UserID;
        UPDATE pribenix_PhotoComments SET UserID = v_ReassignUserID, Author = p_ReassignUserName WHERE UserID = p_UserID;
        UPDATE pribenix_PhotoUserTags SET UserID = v_ReassignUserID WHERE UserID = p_UserID
            AND TagName NOT IN (SELECT TagName FROM (SELECT TagName FROM pribenix_PhotoUserTags WHERE UserID = v_ReassignUserID) X);
        DELETE FROM pribenix_PhotoUserCategories WHERE UserID = p_UserID;
        DELETE FROM pribenix_PhotoSections WHERE OwnerUserID = p_UserID;
        CALL pribenix_gallery_UpdateCounts(v_ReassignUserID);
    END IF;
END
GO

CREATE PROCEDURE pribenix_Task_Photo_Statistics()
BEGIN
    UPDATE pribenix_PhotoSections S SET
        PhotoCount = (SELECT COUNT(*) FROM pribenix_Photos T WHERE T.OwnerUserID = S.OwnerUserID),
        CommentCount = (SELECT COUNT(*) FROM pribenix_PhotoComments C WHERE C.OwnerUserID = S.OwnerUserID),
        WeekHitTimes = 0;
    UPDATE pribenix_Photos T SET CommentCount = (SELECT COUNT(*) FROM pribenix_PhotoComments C WHERE C.ThreadID = T.ThreadID);
END
GO

-- EXIF: p_MetadataList 为 <entries><entry key=".." type=".." value=".."/></entries> 或 NULL
CREATE PROCEDURE pribenix_PhotoMetaData_Update(IN p_ThreadID INT, IN p_MetadataList LONGTEXT)
BEGIN
    DECLARE v_Count INT DEFAULT 0;
    DECLARE i INT DEFAULT 1;
    DELETE FROM pribenix_PhotoMetaData WHERE ThreadID = p_ThreadID;
    IF p_MetadataList IS NOT NULL AND p_MetadataList <> '' THEN
        SET v_Count = CAST(ExtractValue(p_MetadataList, 'count(/entries/entry)') AS SIGNED);
        WHILE i <= v_Count DO
            INSERT INTO pribenix_PhotoMetaData (ThreadID, MetaKey, MetaType, MetaValue) VALUES (p_ThreadID,
                ExtractValue(p_MetadataList, CONCAT('/entries/entry[', i, ']/@key')),
                ExtractValue(p_MetadataList, CONCAT('/entries/entry[', i, ']/@type')),
                ExtractValue(p_MetadataList, CONCAT('/entries/entry[', i, ']/@value')));
            SET i = i + 1;
        END WHILE;
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoMetaData_Get(IN p_ThreadID INT)
BEGIN
    SELECT MetaKey, MetaType, MetaValue FROM pribenix_PhotoMetaData WHERE ThreadID = p_ThreadID;
END
GO

-- 评分: 每个用户对一张照片只计一次
CREATE PROCEDURE pribenix_PhotoRating_Rate(IN p_Author VARCHAR(64), IN p_ThreadID INT, IN p_Rate INT, IN p_UserID INT)
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pribenix_PhotoRatings WHERE ThreadID = p_ThreadID AND UserID = p_UserID) THEN
        INSERT INTO pribenix_PhotoRatings (ThreadID, UserID, Rate, Author) VALUES (p_ThreadID, p_UserID, p_Rate, IFNULL(p_Author, ''));
        UPDATE pribenix_Photos SET RatingSum = RatingSum + p_Rate, TotalRatings = TotalRatings + 1 WHERE ThreadID = p_ThreadID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoRatings_GetByThreadID(IN p_ThreadID INT)
BEGIN
    SELECT UserID, ThreadID, Rate, Author FROM pribenix_PhotoRatings WHERE ThreadID = p_ThreadID ORDER BY DateCreated DESC;
END
GO

-- 评论
CREATE PROCEDURE pribenix_PhotoComment_CreateUpdate(IN p_Action INT, IN p_UpdateSectionStatistics TINYINT(1), INOUT p_PostID INT,
    IN p_ThreadID INT, IN p_ParentID INT, IN p_OwnerUserID INT, IN p_UserID INT, IN p_Author VARCHAR(64), IN p_Body LONGTEXT,
    IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64), IN p_IsApproved TINYINT(1), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    INSERT INTO pribenix_PhotoComments (ParentID, ThreadID, OwnerUserID, UserID, Author, Body, IsApproved, AuditingStatus, UserHostAddress,
        PropertyNames, PropertyValues)
    VALUES (IFNULL(p_ParentID, 0), p_ThreadID, p_OwnerUserID, IFNULL(p_UserID, 0), IFNULL(p_Author, ''), IFNULL(p_Body, ''),
        IFNULL(p_IsApproved, 1), IFNULL(p_AuditingStatus, 40), IFNULL(p_UserHostAddress, ''), IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
    SET p_PostID = LAST_INSERT_ID();
    UPDATE pribenix_Photos SET CommentCount = CommentCount + 1, LastRepliedDate = NOW(3) WHERE ThreadID = p_ThreadID;
    IF p_UpdateSectionStatistics = 1 THEN
        UPDATE pribenix_PhotoSections SET CommentCount = CommentCount + 1 WHERE OwnerUserID = p_OwnerUserID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoComment_Delete(IN p_PostID INT)
BEGIN
    DECLARE v_ThreadID INT DEFAULT 0;
    DECLARE v_OwnerUserID INT DEFAULT 0;
    SELECT ThreadID, OwnerUserID INTO v_ThreadID, v_OwnerUserID FROM pribenix_PhotoComments WHERE PostID = p_PostID;
    DELETE FROM pribenix_PhotoComments WHERE PostID = p_PostID;
    UPDATE pribenix_Photos SET CommentCount = (SELECT COUNT(*) FROM pribenix_PhotoComments WHERE ThreadID = v_ThreadID) WHERE ThreadID = v_ThreadID;
    UPDATE pribenix_PhotoSections SET CommentCount = (SELECT COUNT(*) FROM pribenix_PhotoComments WHERE OwnerUserID = v_OwnerUserID)
        WHERE OwnerUserID = v_OwnerUserID;
END
GO

CREATE PROCEDURE pribenix_PhotoComment_Approve(IN p_PostID INT, IN p_IsApproved INT)
BEGIN
    UPDATE pribenix_PhotoComments SET IsApproved = p_IsApproved WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_PhotoComment_UpdateAuditingStatus(IN p_PostID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_PhotoComments SET AuditingStatus = p_AuditingStatus WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_PhotoComment_Get(IN p_PostID INT, IN p_IsApprovedFilter TINYINT(1))
BEGIN
    SELECT * FROM pribenix_PhotoComments WHERE PostID = p_PostID AND (p_IsApprovedFilter = 0 OR IsApproved = 1);
END
GO

CREATE PROCEDURE pribenix_PhotoComments_Get(IN p_sqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_gallery_FillIDs(p_sqlPopulate);
    SELECT P.* FROM tmp_GalleryIDs I JOIN pribenix_PhotoComments P ON P.PostID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        CALL pribenix_gallery_Count(p_sqlCount);
    END IF;
END
GO

-- 用户标签: 创建(传 p_UserID)、更新(只传 p_TagID, p_TagName)、删除(p_DeleteTag = 1); 不设 NOCOUNT, 调用方读受影响的行数
CREATE PROCEDURE pribenix_PhotoUserTag_CreateUpdateDelete(INOUT p_TagID INT, IN p_UserID INT, IN p_TagName VARCHAR(64), IN p_DeleteTag TINYINT(1))
BEGIN
    IF p_DeleteTag = 1 THEN
        DELETE FROM pribenix_PhotosInUserTags WHERE TagID = p_TagID;
        DELETE FROM pribenix_PhotoUserTags WHERE TagID = p_TagID;
    ELSEIF p_UserID IS NOT NULL THEN
        INSERT IGNORE INTO pribenix_PhotoUserTags (UserID, TagName) VALUES (p_UserID, p_TagName);
        SELECT TagID INTO p_TagID FROM pribenix_PhotoUserTags WHERE UserID = p_UserID AND TagName = p_TagName;
        INSERT IGNORE INTO pribenix_PhotoSiteTags (TagName) VALUES (p_TagName);
        UPDATE pribenix_PhotoSiteTags S SET UserCount = (SELECT COUNT(*) FROM pribenix_PhotoUserTags U WHERE U.TagName = S.TagName)
            WHERE S.TagName = p_TagName;
    ELSE
        UPDATE pribenix_PhotoUserTags SET TagName = p_TagName WHERE TagID = p_TagID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoUserTags_GetByUserID(IN p_UserID INT)
BEGIN
    SELECT * FROM pribenix_PhotoUserTags WHERE UserID = p_UserID ORDER BY TagName;
END
GO

CREATE PROCEDURE pribenix_PhotoUserTags_GetByThreadID(IN p_ItemID INT)
BEGIN
    SELECT Tag.*, Item.ItemID FROM pribenix_PhotosInUserTags Item JOIN pribenix_PhotoUserTags Tag ON Tag.TagID = Item.TagID
        WHERE Item.ItemID = p_ItemID;
END
GO

CREATE PROCEDURE pribenix_PhotosInUserTag_Delete(IN p_ItemID INT)
BEGIN
    UPDATE pribenix_PhotoUserTags SET ItemCount = ItemCount - 1
        WHERE TagID IN (SELECT TagID FROM pribenix_PhotosInUserTags WHERE ItemID = p_ItemID) AND ItemCount > 0;
    DELETE FROM pribenix_PhotosInUserTags WHERE ItemID = p_ItemID;
END
GO

CREATE PROCEDURE pribenix_PhotosInUserTag_Update(IN p_ItemID INT, IN p_TagID INT)
BEGIN
    DECLARE v_TagName VARCHAR(64);
    INSERT IGNORE INTO pribenix_PhotosInUserTags (ItemID, TagID) VALUES (p_ItemID, p_TagID);
    UPDATE pribenix_PhotoUserTags SET ItemCount = (SELECT COUNT(*) FROM pribenix_PhotosInUserTags WHERE TagID = p_TagID) WHERE TagID = p_TagID;
    SELECT TagName INTO v_TagName FROM pribenix_PhotoUserTags WHERE TagID = p_TagID;
    INSERT IGNORE INTO pribenix_PhotoSiteTags (TagName) VALUES (v_TagName);
    UPDATE pribenix_PhotoSiteTags S SET
        ItemCount = (SELECT COUNT(*) FROM pribenix_PhotosInUserTags I JOIN pribenix_PhotoUserTags U ON U.TagID = I.TagID WHERE U.TagName = S.TagName),
        UserCount = (SELECT COUNT(*) FROM pribenix_PhotoUserTags U WHERE U.TagName = S.TagName)
        WHERE S.TagName = v_TagName;
END
GO

CREATE PROCEDURE pribenix_PhotoSiteTag_Delete(IN p_TagName VARCHAR(64))
BEGIN
    DELETE FROM pribenix_PhotoSiteTags WHERE TagName = p_TagName;
END
GO

CREATE PROCEDURE pribenix_PhotoSiteTags_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT, OUT p_TotalRecords INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_GalleryNames;
    CREATE TEMPORARY TABLE tmp_GalleryNames (RowNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, TagName VARCHAR(64) NOT NULL);
    SET @gallery_sql = CONCAT('INSERT INTO tmp_GalleryNames (TagName) ', tsql_to_maria(p_SqlPopulate));
    PREPARE gallery_stmt FROM @gallery_sql;
    EXECUTE gallery_stmt;
    DEALLOCATE PREPARE gallery_stmt;
    SELECT COUNT(*) INTO p_TotalRecords FROM tmp_GalleryNames;
    SELECT S.* FROM tmp_GalleryNames I JOIN pribenix_PhotoSiteTags S ON S.TagName = I.TagName
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
END
GO

-- 相簿(用户分类)
CREATE PROCEDURE pribenix_PhotoUserCategory_CreateUpdateDelete(IN p_Action INT, INOUT p_CategoryID INT, IN p_UserID INT,
    IN p_CategoryName VARCHAR(128), IN p_Description VARCHAR(512), IN p_DisplayOrder INT, IN p_FeatureItemID INT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_PhotoUserCategories (UserID, CategoryName, Description, DisplayOrder, FeatureItemID)
            VALUES (p_UserID, IFNULL(p_CategoryName, ''), IFNULL(p_Description, ''), IFNULL(p_DisplayOrder, 0), IFNULL(p_FeatureItemID, 0));
        SET p_CategoryID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_PhotoUserCategories SET CategoryName = IFNULL(p_CategoryName, ''), Description = IFNULL(p_Description, ''),
            DisplayOrder = IFNULL(p_DisplayOrder, 0), FeatureItemID = IFNULL(p_FeatureItemID, 0), MostRecentUpdateDate = NOW(3)
            WHERE CategoryID = p_CategoryID;
    ELSEIF p_Action = 4 THEN
        UPDATE pribenix_Photos SET UserCategoryID = 0 WHERE UserCategoryID = p_CategoryID;
        DELETE FROM pribenix_PhotoUserCategories WHERE CategoryID = p_CategoryID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_PhotoUserCategory_Get(IN p_CategoryID INT)
BEGIN
    SELECT * FROM pribenix_PhotoUserCategories WHERE CategoryID = p_CategoryID;
END
GO

CREATE PROCEDURE pribenix_PhotoUserCategories_Get(IN p_UserID INT)
BEGIN
    SELECT * FROM pribenix_PhotoUserCategories WHERE UserID = p_UserID ORDER BY DisplayOrder, CategoryID;
END
GO

-- 圈子推荐照片
CREATE PROCEDURE pribenix_ClubCommendPhoto_CreateUpdateDelete(IN p_Action INT, INOUT p_CommendID INT, IN p_ThreadID INT, IN p_ClubID INT,
    IN p_Commender VARCHAR(256), IN p_CommenderUserID INT, IN p_Author VARCHAR(256), IN p_AuthorUserID INT, IN p_Subject VARCHAR(512),
    IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT, IN p_ClubApplicationCommendStatus INT, IN p_AuditingStatus INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ClubCommendPhotos (ThreadID, ClubID, Commender, CommenderUserID, Author, AuthorUserID, Subject, IsEssential,
            SpecialOrder, ClubApplicationCommendStatus, AuditingStatus, PropertyNames, PropertyValues)
        VALUES (p_ThreadID, p_ClubID, IFNULL(p_Commender, ''), IFNULL(p_CommenderUserID, 0), IFNULL(p_Author, ''), IFNULL(p_AuthorUserID, 0),
            IFNULL(p_Subject, ''), IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0), IFNULL(p_ClubApplicationCommendStatus, 0),
            IFNULL(p_AuditingStatus, 40), IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
        SET p_CommendID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ClubCommendPhotos SET ThreadID = p_ThreadID, ClubID = p_ClubID, Commender = IFNULL(p_Commender, ''),
            CommenderUserID = IFNULL(p_CommenderUserID, 0), Author = IFNULL(p_Author, ''), AuthorUserID = IFNULL(p_AuthorUserID, 0),
            Subject = IFNULL(p_Subject, ''), IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0),
            ClubApplicationCommendStatus = IFNULL(p_ClubApplicationCommendStatus, 0), AuditingStatus = IFNULL(p_AuditingStatus, 40),
            PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, '')
            WHERE CommendID = p_CommendID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_ClubCommendPhotos WHERE CommendID = p_CommendID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ClubCommendPhoto_Get(IN p_CommendID INT)
BEGIN
    SELECT * FROM pribenix_ClubCommendPhotos WHERE CommendID = p_CommendID;
END
GO

CREATE PROCEDURE pribenix_ClubCommendPhotos_Get(IN p_SqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_gallery_FillIDs(p_SqlPopulate);
    SELECT T.* FROM tmp_GalleryIDs I JOIN pribenix_ClubCommendPhotos T ON T.CommendID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        CALL pribenix_gallery_Count(p_sqlCount);
    END IF;
END
GO

-- ===== Bookmark =====
-- 网摘 (Bookmark, ApplicationID 114): shared bookmarks by URL, each user's copies, comments, votes,
-- user tags and categories, club recommendations. Action numbers: BookmarkAction/DataAction/
-- DataProviderAction CREATE=1, UPDATE=2, DELETE=4.

CREATE TABLE pribenix_Bookmarks (
    BookmarkID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BookmarkUrl VARCHAR(512) NOT NULL,
    Title VARCHAR(256) NOT NULL DEFAULT '',
    ThumbnailUrl VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NULL,
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NOT NULL DEFAULT 40,
    SiteCategoryID INT NOT NULL DEFAULT 0,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UserCount INT NOT NULL DEFAULT 0,
    HitTimes INT NOT NULL DEFAULT 0,
    DayHitTimes INT NOT NULL DEFAULT 0,
    WeekHitTimes INT NOT NULL DEFAULT 0,
    CommentCount INT NOT NULL DEFAULT 0,
    BackerCount INT NOT NULL DEFAULT 0,
    DissenterCount INT NOT NULL DEFAULT 0,
    KEY IX_pribenix_Bookmarks_Url (BookmarkUrl(255))
)
GO

CREATE TABLE pribenix_UserBookmarks (
    UserBookmarkID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BookmarkID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Title VARCHAR(256) NOT NULL DEFAULT '',
    ThumbnailUrl VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NULL,
    UserCategoryID INT NOT NULL DEFAULT 0,
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NOT NULL DEFAULT 40,
    Rate INT NOT NULL DEFAULT 0,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_UserBookmarks_User (UserID),
    KEY IX_pribenix_UserBookmarks_Bookmark (BookmarkID)
)
GO

CREATE TABLE pribenix_BookmarkComments (
    CommentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BookmarkID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Body TEXT NULL,
    AuditingStatus INT NOT NULL DEFAULT 40,
    BackerCount INT NOT NULL DEFAULT 0,
    DissenterCount INT NOT NULL DEFAULT 0,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_BookmarkComments_Bookmark (BookmarkID)
)
GO

CREATE TABLE pribenix_BookmarkVotes (
    VoteID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    BookmarkID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    IsBacker TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UNIQUE KEY IX_pribenix_BookmarkVotes_UserBookmark (BookmarkID, UserID)
)
GO

CREATE TABLE pribenix_BookmarkUserTags (
    TagID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    TagName VARCHAR(64) NOT NULL,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_BookmarkUserTags_User (UserID)
)
GO

CREATE TABLE pribenix_UserBookmarksInUserTags (
    TagID INT NOT NULL,
    ItemID INT NOT NULL,
    PRIMARY KEY (TagID, ItemID)
)
GO

-- Site tags: every user's tags of one name together
CREATE VIEW pribenix_BookmarkSiteTags AS
    SELECT u.TagName, CAST(COUNT(I.ItemID) AS INT) AS ItemCount, CAST(COUNT(DISTINCT u.UserID) AS INT) AS UserCount,
           MAX(u.DateCreated) AS LastModified, MIN(u.DateCreated) AS DateCreated
    FROM pribenix_BookmarkUserTags u LEFT JOIN pribenix_UserBookmarksInUserTags I ON I.TagID = u.TagID
    GROUP BY u.TagName
GO

CREATE TABLE pribenix_UserBookmarkCategories (
    CategoryID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    CategoryName VARCHAR(128) NOT NULL,
    Description VARCHAR(512) NOT NULL DEFAULT '',
    DisplayOrder INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_UserBookmarkCategories_User (UserID)
)
GO

CREATE TABLE pribenix_ClubCommendBookmarks (
    CommendID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL,
    ClubID INT NOT NULL,
    Commender VARCHAR(256) NOT NULL DEFAULT '',
    CommenderUserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    AuthorUserID INT NOT NULL DEFAULT 0,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    ClubApplicationCommendStatus INT NOT NULL DEFAULT 0,
    AuditingStatus INT NOT NULL DEFAULT 40,
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    CommendedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_ClubCommendBookmarks_Club (ClubID)
)
GO

-- Runs the populate SQL into the temporary table pribenix_tmp_PageIDs (RowNo in key order)
-- and keeps the rows of page p_PageIndex (0-based) of p_PageSize
CREATE PROCEDURE pribenix_Bookmark_PageIDs(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS pribenix_tmp_PageIDs;
    CREATE TEMPORARY TABLE pribenix_tmp_PageIDs (RowNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, ID VARCHAR(128) NOT NULL);
    SET @pribenix_bm_sql = CONCAT('INSERT INTO pribenix_tmp_PageIDs (ID) ', tsql_to_maria(p_SqlPopulate));
    PREPARE pribenix_bm_stmt FROM @pribenix_bm_sql;
    EXECUTE pribenix_bm_stmt;
    DEALLOCATE PREPARE pribenix_bm_stmt;
    DELETE FROM pribenix_tmp_PageIDs WHERE RowNo <= IFNULL(p_PageIndex, 0) * p_PageSize OR RowNo > (IFNULL(p_PageIndex, 0) + 1) * p_PageSize;
END
GO

-- Runs the count SQL of a paging procedure when asked to
CREATE PROCEDURE pribenix_Bookmark_PageCount(IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    IF p_returnRecordCount = 1 THEN
        SET @pribenix_bm_sql = tsql_to_maria(p_sqlCount);
        PREPARE pribenix_bm_stmt FROM @pribenix_bm_sql;
        EXECUTE pribenix_bm_stmt;
        DEALLOCATE PREPARE pribenix_bm_stmt;
    END IF;
END
GO

-- User bookmarks: create (finding or creating the shared bookmark of the URL; the comment becomes its
-- first comment), update, delete (the shared bookmark goes with its last copy)
CREATE PROCEDURE pribenix_UserBookmark_CreateUpdateDelete(IN p_Action INT, INOUT p_UserBookmarkID INT, INOUT p_BookmarkID INT,
    IN p_BookmarkUrl VARCHAR(512), IN p_Title VARCHAR(256), IN p_ThumbnailUrl VARCHAR(512), IN p_Body LONGTEXT,
    IN p_IsPublic TINYINT(1), IN p_UserCategoryID INT, IN p_SiteCategoryID INT, IN p_UserID INT, IN p_Author VARCHAR(256),
    IN p_Rate INT, IN p_Comment VARCHAR(4000), IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64),
    OUT p_IsCreatedUpdatedDeleted TINYINT(1))
BEGIN
    SET p_IsCreatedUpdatedDeleted = 0;
    IF p_Action = 1 THEN
        SET p_BookmarkID = (SELECT MIN(BookmarkID) FROM pribenix_Bookmarks WHERE BookmarkUrl = p_BookmarkUrl);
        IF p_BookmarkID IS NULL THEN
            INSERT INTO pribenix_Bookmarks (BookmarkUrl, Title, ThumbnailUrl, Body, IsPublic, AuditingStatus, SiteCategoryID, UserID, Author, UserCount)
                VALUES (p_BookmarkUrl, IFNULL(p_Title, ''), IFNULL(p_ThumbnailUrl, ''), p_Body, IFNULL(p_IsPublic, 1), IFNULL(p_AuditingStatus, 40),
                        IFNULL(p_SiteCategoryID, 0), p_UserID, IFNULL(p_Author, ''), 1);
            SET p_BookmarkID = LAST_INSERT_ID();
            SET p_IsCreatedUpdatedDeleted = 1;
        ELSE
            UPDATE pribenix_Bookmarks SET UserCount = UserCount + 1 WHERE BookmarkID = p_BookmarkID;
        END IF;
        INSERT INTO pribenix_UserBookmarks (BookmarkID, UserID, Author, Title, ThumbnailUrl, Body, UserCategoryID, IsPublic, AuditingStatus, Rate, UserHostAddress)
            VALUES (p_BookmarkID, p_UserID, IFNULL(p_Author, ''), IFNULL(p_Title, ''), IFNULL(p_ThumbnailUrl, ''), p_Body, IFNULL(p_UserCategoryID, 0),
                    IFNULL(p_IsPublic, 1), IFNULL(p_AuditingStatus, 40), IFNULL(p_Rate, 0), IFNULL(p_UserHostAddress, ''));
        SET p_UserBookmarkID = LAST_INSERT_ID();
        IF IFNULL(p_Comment, '') <> '' THEN
            INSERT INTO pribenix_BookmarkComments (BookmarkID, UserID, Author, Body, AuditingStatus, UserHostAddress)
                VALUES (p_BookmarkID, p_UserID, IFNULL(p_Author, ''), p_Comment, 40, IFNULL(p_UserHostAddress, ''));
            UPDATE pribenix_Bookmarks SET CommentCount = CommentCount + 1 WHERE BookmarkID = p_BookmarkID;
        END IF;
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_UserBookmarks SET Title = IFNULL(p_Title, ''), ThumbnailUrl = IFNULL(p_ThumbnailUrl, ''), Body = p_Body,
            IsPublic = IFNULL(p_IsPublic, 1), UserCategoryID = IFNULL(p_UserCategoryID, 0), Rate = IFNULL(p_Rate, 0),
            AuditingStatus = IFNULL(p_AuditingStatus, AuditingStatus)
            WHERE UserBookmarkID = p_UserBookmarkID;
        -- the first collector's copy is the shared bookmark's text
        IF EXISTS (SELECT 1 FROM pribenix_Bookmarks WHERE BookmarkID = p_BookmarkID AND UserID = (SELECT UserID FROM pribenix_UserBookmarks WHERE UserBookmarkID = p_UserBookmarkID)) THEN
            UPDATE pribenix_Bookmarks SET Title = IFNULL(p_Title, ''), ThumbnailUrl = IFNULL(p_ThumbnailUrl, ''), Body = p_Body,
                IsPublic = IFNULL(p_IsPublic, 1), SiteCategoryID = IFNULL(p_SiteCategoryID, SiteCategoryID)
                WHERE BookmarkID = p_BookmarkID;
            SET p_IsCreatedUpdatedDeleted = 1;
        END IF;
    ELSEIF p_Action = 4 THEN
        SET p_BookmarkID = IFNULL((SELECT BookmarkID FROM pribenix_UserBookmarks WHERE UserBookmarkID = p_UserBookmarkID), 0);
        DELETE FROM pribenix_UserBookmarksInUserTags WHERE ItemID = p_UserBookmarkID;
        DELETE FROM pribenix_UserBookmarks WHERE UserBookmarkID = p_UserBookmarkID;
        UPDATE pribenix_Bookmarks SET UserCount = UserCount - 1 WHERE BookmarkID = p_BookmarkID;
        IF NOT EXISTS (SELECT 1 FROM pribenix_UserBookmarks WHERE BookmarkID = p_BookmarkID) THEN
            DELETE FROM pribenix_BookmarkComments WHERE BookmarkID = p_BookmarkID;
            DELETE FROM pribenix_BookmarkVotes WHERE BookmarkID = p_BookmarkID;
            DELETE FROM pribenix_ClubCommendBookmarks WHERE ThreadID = p_BookmarkID;
            DELETE FROM pribenix_Bookmarks WHERE BookmarkID = p_BookmarkID;
            SET p_IsCreatedUpdatedDeleted = 1;
        END IF;
    END IF;
    SET p_UserBookmarkID = IFNULL(p_UserBookmarkID, 0);
    SET p_BookmarkID = IFNULL(p_BookmarkID, 0);
END
GO

CREATE PROCEDURE pribenix_UserBookmark_UpdateAuditingStatus(IN p_UserBookmarkID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_UserBookmarks SET AuditingStatus = p_AuditingStatus WHERE UserBookmarkID = p_UserBookmarkID;
END
GO

CREATE PROCEDURE pribenix_Bookmark_UpdateAuditingStatus(IN p_BookmarkID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_Bookmarks SET AuditingStatus = p_AuditingStatus WHERE BookmarkID = p_BookmarkID;
END
GO

CREATE PROCEDURE pribenix_UserBookmark_UrlIsExist(OUT p_IsExist TINYINT(1), IN p_UserID INT, IN p_BookmarkUrl VARCHAR(512))
BEGIN
    SET p_IsExist = EXISTS (SELECT 1 FROM pribenix_UserBookmarks UB INNER JOIN pribenix_Bookmarks B ON B.BookmarkID = UB.BookmarkID
                            WHERE UB.UserID = p_UserID AND B.BookmarkUrl = p_BookmarkUrl);
END
GO

-- Shared bookmark: update (the back office, content admins) or delete with every copy, comment and vote
CREATE PROCEDURE pribenix_Bookmark_UpdateDelete(IN p_Action INT, IN p_BookmarkID INT, IN p_Title VARCHAR(256), IN p_ThumbnailUrl VARCHAR(512),
    IN p_Body VARCHAR(1024), IN p_SiteCategoryID INT, IN p_HitTimes INT, IN p_DayHitTimes INT, IN p_WeekHitTimes INT)
BEGIN
    IF p_Action = 2 THEN
        UPDATE pribenix_Bookmarks SET Title = IFNULL(p_Title, ''), ThumbnailUrl = IFNULL(p_ThumbnailUrl, ''), Body = p_Body,
            SiteCategoryID = IFNULL(p_SiteCategoryID, 0), HitTimes = IFNULL(p_HitTimes, HitTimes),
            DayHitTimes = IFNULL(p_DayHitTimes, DayHitTimes), WeekHitTimes = IFNULL(p_WeekHitTimes, WeekHitTimes)
            WHERE BookmarkID = p_BookmarkID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_UserBookmarksInUserTags WHERE ItemID IN (SELECT UserBookmarkID FROM pribenix_UserBookmarks WHERE BookmarkID = p_BookmarkID);
        DELETE FROM pribenix_UserBookmarks WHERE BookmarkID = p_BookmarkID;
        DELETE FROM pribenix_BookmarkComments WHERE BookmarkID = p_BookmarkID;
        DELETE FROM pribenix_BookmarkVotes WHERE BookmarkID = p_BookmarkID;
        DELETE FROM pribenix_ClubCommendBookmarks WHERE ThreadID = p_BookmarkID;
        DELETE FROM pribenix_Bookmarks WHERE BookmarkID = p_BookmarkID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_BookmarkComment_CreateUpdateDelete(IN p_Action INT, INOUT p_CommentID INT, IN p_BookmarkID INT, IN p_UserID INT,
    IN p_Author VARCHAR(256), IN p_Body VARCHAR(4000), IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64))
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_BookmarkComments (BookmarkID, UserID, Author, Body, AuditingStatus, UserHostAddress)
            VALUES (p_BookmarkID, IFNULL(p_UserID, 0), IFNULL(p_Author, ''), p_Body, IFNULL(p_AuditingStatus, 40), IFNULL(p_UserHostAddress, ''));
        SET p_CommentID = LAST_INSERT_ID();
        UPDATE pribenix_Bookmarks SET CommentCount = CommentCount + 1 WHERE BookmarkID = p_BookmarkID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_BookmarkComments WHERE CommentID = p_CommentID AND BookmarkID = p_BookmarkID;
        IF ROW_COUNT() > 0 THEN
            UPDATE pribenix_Bookmarks SET CommentCount = CommentCount - 1 WHERE BookmarkID = p_BookmarkID;
        END IF;
    END IF;
    SET p_CommentID = IFNULL(p_CommentID, 0);
END
GO

CREATE PROCEDURE pribenix_BookmarkComment_UpdateAuditingStatus(IN p_commentID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_BookmarkComments SET AuditingStatus = p_AuditingStatus WHERE CommentID = p_commentID;
END
GO

-- One vote per user and bookmark; the bookmark keeps its backer and dissenter counts
CREATE PROCEDURE pribenix_BookmarkVote_Vote(IN p_BookmarkID INT, IN p_UserID INT, IN p_Author VARCHAR(256), IN p_IsBacker TINYINT(1))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pribenix_BookmarkVotes WHERE BookmarkID = p_BookmarkID AND UserID = p_UserID) THEN
        INSERT INTO pribenix_BookmarkVotes (BookmarkID, UserID, Author, IsBacker) VALUES (p_BookmarkID, p_UserID, IFNULL(p_Author, ''), IFNULL(p_IsBacker, 1));
        IF IFNULL(p_IsBacker, 1) = 1 THEN
            UPDATE pribenix_Bookmarks SET BackerCount = BackerCount + 1 WHERE BookmarkID = p_BookmarkID;
        ELSE
            UPDATE pribenix_Bookmarks SET DissenterCount = DissenterCount + 1 WHERE BookmarkID = p_BookmarkID;
        END IF;
    END IF;
END
GO

CREATE PROCEDURE pribenix_Bookmark_UpdateSiteCategory(IN p_BookmarkID INT, IN p_SiteCategoryID INT)
BEGIN
    UPDATE pribenix_Bookmarks SET SiteCategoryID = p_SiteCategoryID WHERE BookmarkID = p_BookmarkID;
END
GO

CREATE PROCEDURE pribenix_Bookmark_UpdateSiteCategoryByCategoryID(IN p_fromSiteCategoryID INT, IN p_toSiteCategoryID INT)
BEGIN
    UPDATE pribenix_Bookmarks SET SiteCategoryID = p_toSiteCategoryID WHERE SiteCategoryID = p_fromSiteCategoryID;
END
GO

-- RS1 the bookmark; RS2 (p_IncludeTags) the tags of all its copies
CREATE PROCEDURE pribenix_Bookmark_Get(IN p_BookmarkID INT, IN p_IncludeTags TINYINT(1))
BEGIN
    SELECT * FROM pribenix_Bookmarks WHERE BookmarkID = p_BookmarkID;
    IF p_IncludeTags = 1 THEN
        SELECT u.TagID, u.UserID, u.TagName, u.DateCreated, 0 AS ItemCount, 0 AS UserCount, 0 AS ItemCountOfSite
            FROM pribenix_BookmarkUserTags u INNER JOIN pribenix_UserBookmarksInUserTags I ON I.TagID = u.TagID
            INNER JOIN pribenix_UserBookmarks UB ON UB.UserBookmarkID = I.ItemID
            WHERE UB.BookmarkID = p_BookmarkID ORDER BY u.TagID;
    END IF;
END
GO

-- RS1 the user bookmark with its bookmark's URL, site category and counters; RS2 (p_IncludeTags) its tags
CREATE PROCEDURE pribenix_UserBookmark_Get(IN p_UserBookmarkID INT, IN p_IncludeTags TINYINT(1))
BEGIN
    SELECT UB.*, B.BookmarkUrl, B.SiteCategoryID, B.UserCount, B.HitTimes, B.DayHitTimes, B.WeekHitTimes, B.CommentCount, B.BackerCount, B.DissenterCount
        FROM pribenix_UserBookmarks UB INNER JOIN pribenix_Bookmarks B ON B.BookmarkID = UB.BookmarkID
        WHERE UB.UserBookmarkID = p_UserBookmarkID;
    IF p_IncludeTags = 1 THEN
        SELECT u.TagID, u.UserID, u.TagName, u.DateCreated, 0 AS ItemCount, 0 AS UserCount, 0 AS ItemCountOfSite
            FROM pribenix_BookmarkUserTags u INNER JOIN pribenix_UserBookmarksInUserTags I ON I.TagID = u.TagID
            WHERE I.ItemID = p_UserBookmarkID ORDER BY u.TagID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_Bookmarks_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT, IN p_IncludeTags TINYINT(1),
    IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    SELECT B.* FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_Bookmarks B ON B.BookmarkID = T.ID ORDER BY T.RowNo;
    IF p_IncludeTags = 1 THEN
        SELECT UB.BookmarkID, u.TagID, u.UserID, u.TagName, u.DateCreated, 0 AS ItemCount, 0 AS UserCount, 0 AS ItemCountOfSite
            FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_UserBookmarks UB ON UB.BookmarkID = T.ID
            INNER JOIN pribenix_UserBookmarksInUserTags I ON I.ItemID = UB.UserBookmarkID
            INNER JOIN pribenix_BookmarkUserTags u ON u.TagID = I.TagID ORDER BY T.RowNo, u.TagID;
    END IF;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

CREATE PROCEDURE pribenix_UserBookmarks_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT, IN p_IncludeTags TINYINT(1),
    IN p_IncludeBookmarks TINYINT(1), IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    IF p_IncludeBookmarks = 1 THEN
        SELECT UB.*, B.BookmarkUrl, B.SiteCategoryID, B.UserCount, B.HitTimes, B.DayHitTimes, B.WeekHitTimes, B.CommentCount, B.BackerCount, B.DissenterCount
            FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_UserBookmarks UB ON UB.UserBookmarkID = T.ID
            INNER JOIN pribenix_Bookmarks B ON B.BookmarkID = UB.BookmarkID ORDER BY T.RowNo;
    ELSE
        SELECT UB.*, B.BookmarkUrl FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_UserBookmarks UB ON UB.UserBookmarkID = T.ID
            INNER JOIN pribenix_Bookmarks B ON B.BookmarkID = UB.BookmarkID ORDER BY T.RowNo;
    END IF;
    IF p_IncludeTags = 1 THEN
        SELECT I.ItemID AS UserBookmarkID, u.TagID, u.UserID, u.TagName, u.DateCreated, 0 AS ItemCount, 0 AS UserCount, 0 AS ItemCountOfSite
            FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_UserBookmarksInUserTags I ON I.ItemID = T.ID
            INNER JOIN pribenix_BookmarkUserTags u ON u.TagID = I.TagID ORDER BY T.RowNo, u.TagID;
    END IF;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

CREATE PROCEDURE pribenix_BookmarkComment_Get(IN p_CommentID INT)
BEGIN
    SELECT * FROM pribenix_BookmarkComments WHERE CommentID = p_CommentID;
END
GO

CREATE PROCEDURE pribenix_BookmarkComments_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT,
    IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    SELECT C.* FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_BookmarkComments C ON C.CommentID = T.ID ORDER BY T.RowNo;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

CREATE PROCEDURE pribenix_BookmarkVotes_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT,
    IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    SELECT V.* FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_BookmarkVotes V ON V.VoteID = T.ID ORDER BY T.RowNo;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

-- Counter flush: the views counted since the last flush
CREATE PROCEDURE pribenix_BookmarkView_Add(IN p_ItemID INT, IN p_WebViewCount INT)
BEGIN
    UPDATE pribenix_Bookmarks SET HitTimes = HitTimes + p_WebViewCount, DayHitTimes = DayHitTimes + p_WebViewCount,
        WeekHitTimes = WeekHitTimes + p_WebViewCount WHERE BookmarkID = p_ItemID;
END
GO

-- A deleted user's bookmarks: their copies go (shared bookmarks with no other copy too), their comments and votes go
CREATE PROCEDURE pribenix_Bookmark_DeleteUser(IN p_UserID INT)
BEGIN
    DELETE FROM pribenix_UserBookmarksInUserTags WHERE TagID IN (SELECT TagID FROM pribenix_BookmarkUserTags WHERE UserID = p_UserID);
    DELETE FROM pribenix_BookmarkUserTags WHERE UserID = p_UserID;
    DELETE FROM pribenix_UserBookmarkCategories WHERE UserID = p_UserID;
    UPDATE pribenix_Bookmarks B SET UserCount = UserCount - (SELECT COUNT(*) FROM pribenix_UserBookmarks UB WHERE UB.BookmarkID = B.BookmarkID AND UB.UserID = p_UserID);
    DELETE FROM pribenix_UserBookmarks WHERE UserID = p_UserID;
    DELETE FROM pribenix_BookmarkComments WHERE UserID = p_UserID;
    DELETE FROM pribenix_BookmarkVotes WHERE UserID = p_UserID;
    DELETE FROM pribenix_ClubCommendBookmarks WHERE ThreadID IN (SELECT BookmarkID FROM pribenix_Bookmarks WHERE UserCount <= 0);
    DELETE FROM pribenix_BookmarkComments WHERE BookmarkID IN (SELECT BookmarkID FROM pribenix_Bookmarks WHERE UserCount <= 0);
    DELETE FROM pribenix_BookmarkVotes WHERE BookmarkID IN (SELECT BookmarkID FROM pribenix_Bookmarks WHERE UserCount <= 0);
    DELETE FROM pribenix_Bookmarks WHERE UserCount <= 0;
    UPDATE pribenix_Bookmarks B SET CommentCount = (SELECT COUNT(*) FROM pribenix_BookmarkComments C WHERE C.BookmarkID = B.BookmarkID),
        BackerCount = (SELECT COUNT(*) FROM pribenix_BookmarkVotes V WHERE V.BookmarkID = B.BookmarkID AND V.IsBacker = 1),
        DissenterCount = (SELECT COUNT(*) FROM pribenix_BookmarkVotes V WHERE V.BookmarkID = B.BookmarkID AND V.IsBacker = 0);
END
GO

-- A deleted user's bookmarks, comments, votes, tags and categories pass to the user named p_ReassignUserName
CREATE PROCEDURE pribenix_Bookmark_DeleteUserAndReassignContent(IN p_UserID INT, IN p_ReassignUserName VARCHAR(64))
BEGIN
    DECLARE v_UserID INT;
    DECLARE v_Author VARCHAR(256);
    SELECT UserID, DisplayName INTO v_UserID, v_Author FROM pribenix_Users WHERE UserName = p_ReassignUserName;
    IF v_UserID IS NULL THEN
        CALL pribenix_Bookmark_DeleteUser(p_UserID);
    ELSE
        UPDATE pribenix_UserBookmarks SET UserID = v_UserID, Author = v_Author WHERE UserID = p_UserID;
        UPDATE pribenix_Bookmarks SET UserID = v_UserID, Author = v_Author WHERE UserID = p_UserID;
        UPDATE pribenix_BookmarkComments SET UserID = v_UserID, Author = v_Author WHERE UserID = p_UserID;
        UPDATE pribenix_BookmarkVotes SET UserID = v_UserID, Author = v_Author WHERE UserID = p_UserID
            AND BookmarkID NOT IN (SELECT BookmarkID FROM (SELECT BookmarkID FROM pribenix_BookmarkVotes WHERE UserID = v_UserID) X);
        DELETE FROM pribenix_BookmarkVotes WHERE UserID = p_UserID;
        UPDATE pribenix_BookmarkUserTags SET UserID = v_UserID WHERE UserID = p_UserID;
        UPDATE pribenix_UserBookmarkCategories SET UserID = v_UserID WHERE UserID = p_UserID;
        UPDATE pribenix_ClubCommendBookmarks SET AuthorUserID = v_UserID, Author = v_Author WHERE AuthorUserID = p_UserID;
    END IF;
END
GO

-- User tags (no SET NOCOUNT: the provider reads the affected rows)
CREATE PROCEDURE pribenix_BookmarkUserTag_CreateUpdateDelete(IN p_Action INT, IN p_UserID INT, IN p_TagName VARCHAR(64), INOUT p_TagID INT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_BookmarkUserTags (UserID, TagName) VALUES (p_UserID, p_TagName);
        SET p_TagID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_BookmarkUserTags SET TagName = p_TagName WHERE TagID = p_TagID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_UserBookmarksInUserTags WHERE TagID = p_TagID;
        DELETE FROM pribenix_BookmarkUserTags WHERE TagID = p_TagID;
    END IF;
    SET p_TagID = IFNULL(p_TagID, 0);
END
GO

-- A user's tags with the number of their bookmarks under each, and the site's numbers of the name
CREATE PROCEDURE pribenix_BookmarkUserTags_Get(IN p_UserID INT)
BEGIN
    SELECT u.TagID, u.UserID, u.TagName, u.DateCreated,
           CAST((SELECT COUNT(*) FROM pribenix_UserBookmarksInUserTags I WHERE I.TagID = u.TagID) AS INT) AS ItemCount,
           IFNULL(S.UserCount, 0) AS UserCount, IFNULL(S.ItemCount, 0) AS ItemCountOfSite
        FROM pribenix_BookmarkUserTags u LEFT JOIN pribenix_BookmarkSiteTags S ON S.TagName = u.TagName
        WHERE u.UserID = p_UserID ORDER BY u.TagName;
END
GO

CREATE PROCEDURE pribenix_BookmarkUserTags_GetOfItemID(IN p_ItemID INT)
BEGIN
    SELECT u.TagID, u.UserID, u.TagName, u.DateCreated,
           CAST((SELECT COUNT(*) FROM pribenix_UserBookmarksInUserTags X WHERE X.TagID = u.TagID) AS INT) AS ItemCount,
           0 AS UserCount, 0 AS ItemCountOfSite
        FROM pribenix_BookmarkUserTags u INNER JOIN pribenix_UserBookmarksInUserTags I ON I.TagID = u.TagID
        WHERE I.ItemID = p_ItemID ORDER BY u.TagID;
END
GO

CREATE PROCEDURE pribenix_UserBookmarksInUserTag_Delete(IN p_ItemID INT)
BEGIN
    DELETE FROM pribenix_UserBookmarksInUserTags WHERE ItemID = p_ItemID;
END
GO

CREATE PROCEDURE pribenix_UserBookmarksInUserTag_Update(IN p_ItemID INT, IN p_TagID INT)
BEGIN
    INSERT IGNORE INTO pribenix_UserBookmarksInUserTags (TagID, ItemID) VALUES (p_TagID, p_ItemID);
END
GO

CREATE PROCEDURE pribenix_BookmarkSiteTag_Delete(IN p_TagName VARCHAR(64))
BEGIN
    DELETE FROM pribenix_UserBookmarksInUserTags WHERE TagID IN (SELECT TagID FROM pribenix_BookmarkUserTags WHERE TagName = p_TagName);
    DELETE FROM pribenix_BookmarkUserTags WHERE TagName = p_TagName;
END
GO

CREATE PROCEDURE pribenix_BookmarkSiteTags_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT,
    IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    SELECT S.* FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_BookmarkSiteTags S ON S.TagName = T.ID ORDER BY T.RowNo;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

-- User categories; ItemCount is counted from the user's bookmarks
CREATE PROCEDURE pribenix_UserBookmarkCategory_CreateUpdateDelete(IN p_Action INT, INOUT p_CategoryID INT, IN p_UserID INT,
    IN p_CategoryName VARCHAR(128), IN p_Description VARCHAR(512), IN p_DisplayOrder INT, IN p_ItemCount INT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_UserBookmarkCategories (UserID, CategoryName, Description, DisplayOrder)
            VALUES (p_UserID, p_CategoryName, IFNULL(p_Description, ''), IFNULL(p_DisplayOrder, 0));
        SET p_CategoryID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_UserBookmarkCategories SET CategoryName = p_CategoryName, Description = IFNULL(p_Description, ''),
            DisplayOrder = IFNULL(p_DisplayOrder, 0) WHERE CategoryID = p_CategoryID;
    ELSEIF p_Action = 4 THEN
        UPDATE pribenix_UserBookmarks SET UserCategoryID = 0 WHERE UserCategoryID = p_CategoryID;
        DELETE FROM pribenix_UserBookmarkCategories WHERE CategoryID = p_CategoryID;
    END IF;
    SET p_CategoryID = IFNULL(p_CategoryID, 0);
END
GO

CREATE PROCEDURE pribenix_UserBookmarkCategory_Get(IN p_CategoryID INT)
BEGIN
    SELECT C.*, CAST((SELECT COUNT(*) FROM pribenix_UserBookmarks UB WHERE UB.UserCategoryID = C.CategoryID) AS INT) AS ItemCount
        FROM pribenix_UserBookmarkCategories C WHERE C.CategoryID = p_CategoryID;
END
GO

CREATE PROCEDURE pribenix_UserBookmarkCategories_Get(IN p_UserID INT)
BEGIN
    SELECT C.*, CAST((SELECT COUNT(*) FROM pribenix_UserBookmarks UB WHERE UB.UserCategoryID = C.CategoryID) AS INT) AS ItemCount
        FROM pribenix_UserBookmarkCategories C WHERE C.UserID = p_UserID ORDER BY C.DisplayOrder, C.CategoryID;
END
GO

-- Bookmarks recommended to clubs (ThreadID = BookmarkID)
CREATE PROCEDURE pribenix_ClubCommendBookmark_CreateUpdateDelete(IN p_Action INT, INOUT p_CommendID INT, IN p_ThreadID INT, IN p_ClubID INT,
    IN p_Commender VARCHAR(256), IN p_CommenderUserID INT, IN p_Author VARCHAR(256), IN p_AuthorUserID INT, IN p_Subject VARCHAR(512),
    IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT, IN p_ClubApplicationCommendStatus INT, IN p_AuditingStatus INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ClubCommendBookmarks (ThreadID, ClubID, Commender, CommenderUserID, Author, AuthorUserID, Subject, IsEssential,
            SpecialOrder, ClubApplicationCommendStatus, AuditingStatus, PropertyNames, PropertyValues)
            VALUES (p_ThreadID, p_ClubID, IFNULL(p_Commender, ''), IFNULL(p_CommenderUserID, 0), IFNULL(p_Author, ''), IFNULL(p_AuthorUserID, 0),
                    IFNULL(p_Subject, ''), IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0), IFNULL(p_ClubApplicationCommendStatus, 0),
                    IFNULL(p_AuditingStatus, 40), p_PropertyNames, p_PropertyValues);
        SET p_CommendID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ClubCommendBookmarks SET ThreadID = p_ThreadID, ClubID = p_ClubID, Commender = IFNULL(p_Commender, ''),
            CommenderUserID = IFNULL(p_CommenderUserID, 0), Author = IFNULL(p_Author, ''), AuthorUserID = IFNULL(p_AuthorUserID, 0),
            Subject = IFNULL(p_Subject, ''), IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0),
            ClubApplicationCommendStatus = IFNULL(p_ClubApplicationCommendStatus, 0), AuditingStatus = IFNULL(p_AuditingStatus, 40),
            PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
            WHERE CommendID = p_CommendID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_ClubCommendBookmarks WHERE CommendID = p_CommendID;
    END IF;
    SET p_CommendID = IFNULL(p_CommendID, 0);
END
GO

CREATE PROCEDURE pribenix_ClubCommendBookmark_Get(IN p_CommendID INT)
BEGIN
    SELECT * FROM pribenix_ClubCommendBookmarks WHERE CommendID = p_CommendID;
END
GO

CREATE PROCEDURE pribenix_ClubCommendBookmarks_Get(IN p_SqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    SELECT T2.* FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_ClubCommendBookmarks T2 ON T2.CommendID = T.ID ORDER BY T.RowNo;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

-- ===== Gallery (the applications, user application settings and recommended items it reads) =====
-- 站点的应用: 停用的应用(IsEnabled = 0); 没有记录的应用是启用的
CREATE TABLE pribenix_Applications (
    ApplicationID INT NOT NULL PRIMARY KEY,
    IsEnabled TINYINT(1) NOT NULL DEFAULT 1
)
GO

CREATE PROCEDURE pribenix_Applications_GetDisabled()
BEGIN
    SELECT ApplicationID FROM pribenix_Applications WHERE IsEnabled = 0;
END
GO

-- 用户的应用设置(是否在个人空间中显示)
CREATE TABLE pribenix_UserApplicationSettings (
    UserID INT NOT NULL,
    ApplicationID INT NOT NULL,
    DisplayInUserDomain TINYINT(1) NOT NULL DEFAULT 1,
    PRIMARY KEY (UserID, ApplicationID)
)
GO

CREATE PROCEDURE pribenix_UserApplicationSettings_Get(IN p_UserID INT)
BEGIN
    SELECT UserID, ApplicationID, DisplayInUserDomain FROM pribenix_UserApplicationSettings WHERE UserID = p_UserID;
END
GO

-- 站点推荐的内容(由数据库输入)
CREATE TABLE pribenix_RecommendedItems (
    RecommendID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApplicationID INT NOT NULL,
    CommendTypeID INT NOT NULL DEFAULT 0,
    ItemID INT NOT NULL,
    ItemName VARCHAR(512) NOT NULL DEFAULT '',
    AuthorUserID INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

CREATE PROCEDURE pribenix_RecommendedItems_Get(IN p_ApplicationID INT, IN p_CommendTypeID INT, IN p_SortDescending TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    DECLARE v_Offset INT DEFAULT (p_PageIndex - 1) * p_PageSize;
    SELECT * FROM pribenix_RecommendedItems
        WHERE (p_ApplicationID <= 0 OR ApplicationID = p_ApplicationID) AND (p_CommendTypeID <= 0 OR CommendTypeID = p_CommendTypeID)
        ORDER BY CASE WHEN p_SortDescending = 1 THEN DateCreated END DESC, CASE WHEN p_SortDescending = 0 THEN DateCreated END ASC, RecommendID
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_RecommendedItems
        WHERE (p_ApplicationID <= 0 OR ApplicationID = p_ApplicationID) AND (p_CommendTypeID <= 0 OR CommendTypeID = p_CommendTypeID);
END
GO

-- ===== guestbooks (user and club) =====

CREATE TABLE pribenix_UserGuestbooks (
    GuestbookID INT NOT NULL PRIMARY KEY,
    IsActive TINYINT(1) NOT NULL DEFAULT 0,
    EnableAnonymousPosting TINYINT(1) NOT NULL DEFAULT 1,
    PostCount INT NOT NULL DEFAULT 0,
    MostRecentPostDate DATETIME(3) NULL,
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL
)
GO

CREATE TABLE pribenix_UserGuestbookPosts (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    Depth INT NOT NULL DEFAULT 0,
    ChildCount INT NOT NULL DEFAULT 0,
    ParentIDList VARCHAR(512) NULL,
    GuestbookID INT NOT NULL,
    UserID INT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NULL,
    IsApproved TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NULL,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    KEY IX_pribenix_UserGuestbookPosts_GuestbookID (GuestbookID)
)
GO

-- The guestbook of an owner (a user, UserID): GuestbookID is the owner's ID. Action: 1 create, 2 update, 4 delete.
CREATE PROCEDURE pribenix_UserGuestbook_CreateUpdateDelete(IN p_GuestbookID INT, IN p_Action INT, IN p_IsActive TINYINT(1),
    IN p_MostRecentPostDate DATETIME(3), IN p_EnableAnonymousPosting TINYINT(1), IN p_PostCount INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT IGNORE INTO pribenix_UserGuestbooks (GuestbookID, IsActive, EnableAnonymousPosting, PostCount, MostRecentPostDate, PropertyNames, PropertyValues)
            VALUES (p_GuestbookID, IFNULL(p_IsActive, 0), IFNULL(p_EnableAnonymousPosting, 1), IFNULL(p_PostCount, 0),
                NULLIF(p_MostRecentPostDate, '1753-01-01'), p_PropertyNames, p_PropertyValues);
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_UserGuestbooks SET IsActive = IFNULL(p_IsActive, 0), EnableAnonymousPosting = IFNULL(p_EnableAnonymousPosting, 1),
            PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
            WHERE GuestbookID = p_GuestbookID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_UserGuestbookPosts WHERE GuestbookID = p_GuestbookID;
        DELETE FROM pribenix_UserGuestbooks WHERE GuestbookID = p_GuestbookID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_UserGuestbook_Get(IN p_GuestbookID INT)
BEGIN
    SELECT * FROM pribenix_UserGuestbooks WHERE GuestbookID = p_GuestbookID;
END
GO

-- A post: created with its guestbook's post count and last post date and its parent's reply count; deleted likewise.
CREATE PROCEDURE pribenix_UserGuestbookPost_CreateUpdateDelete(IN p_Action INT, INOUT p_PostID INT, IN p_ParentID INT, IN p_Depth INT,
    IN p_ParentIDList VARCHAR(512), IN p_GuestbookID INT, IN p_UserID INT, IN p_Author VARCHAR(256), IN p_Subject VARCHAR(512),
    IN p_Body LONGTEXT, IN p_IsApproved TINYINT(1), IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64),
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    DECLARE v_ParentID INT DEFAULT 0;
    DECLARE v_GuestbookID INT DEFAULT 0;
    IF p_Action = 1 THEN
        INSERT INTO pribenix_UserGuestbookPosts (ParentID, Depth, ParentIDList, GuestbookID, UserID, Author, Subject, Body, IsApproved,
            AuditingStatus, UserHostAddress, PropertyNames, PropertyValues)
            VALUES (IFNULL(p_ParentID, 0), IFNULL(p_Depth, 0), p_ParentIDList, p_GuestbookID, p_UserID, IFNULL(p_Author, ''),
                IFNULL(p_Subject, ''), p_Body, IFNULL(p_IsApproved, 1), p_AuditingStatus, IFNULL(p_UserHostAddress, ''),
                p_PropertyNames, p_PropertyValues);
        SET p_PostID = LAST_INSERT_ID();
        UPDATE pribenix_UserGuestbookPosts SET ChildCount = ChildCount + 1 WHERE PostID = IFNULL(p_ParentID, 0);
        INSERT INTO pribenix_UserGuestbooks (GuestbookID, PostCount, MostRecentPostDate) VALUES (p_GuestbookID, 1, NOW(3))
            ON DUPLICATE KEY UPDATE PostCount = PostCount + 1, MostRecentPostDate = NOW(3);
    ELSEIF p_Action = 4 THEN
        SELECT ParentID, GuestbookID INTO v_ParentID, v_GuestbookID FROM pribenix_UserGuestbookPosts WHERE PostID = p_PostID;
        DELETE FROM pribenix_UserGuestbookPosts WHERE PostID = p_PostID;
        IF ROW_COUNT() > 0 THEN
            UPDATE pribenix_UserGuestbookPosts SET ChildCount = ChildCount - 1 WHERE PostID = v_ParentID AND ChildCount > 0;
            UPDATE pribenix_UserGuestbooks SET PostCount = PostCount - 1 WHERE GuestbookID = v_GuestbookID AND PostCount > 0;
        END IF;
    END IF;
END
GO

CREATE PROCEDURE pribenix_UserGuestbookPost_UpdateApprovalStatus(IN p_PostID INT, IN p_IsApproved TINYINT(1))
BEGIN
    UPDATE pribenix_UserGuestbookPosts SET IsApproved = p_IsApproved WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_UserGuestbookPost_UpdateAuditingStatus(IN p_PostID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_UserGuestbookPosts SET AuditingStatus = p_AuditingStatus WHERE PostID = p_PostID;
END
GO

-- Posts older than the given days go; the count of deleted posts is the result.
CREATE PROCEDURE pribenix_UserGuestbookPosts_BatchDelete(IN p_beforeDays INT)
BEGIN
    DELETE FROM pribenix_UserGuestbookPosts WHERE PostDate < NOW(3) - INTERVAL p_beforeDays DAY;
    SELECT ROW_COUNT();
END
GO

CREATE PROCEDURE pribenix_UserGuestbookPost_Get(IN p_PostID INT)
BEGIN
    SELECT * FROM pribenix_UserGuestbookPosts WHERE PostID = p_PostID;
END
GO

-- Paging: p_SqlPopulate is the T-SQL the provider builds (select Top n P.PostID ...), rewritten by tsql_to_maria.
CREATE PROCEDURE pribenix_UserGuestbookPosts_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT,
    IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_GuestbookPostIDs;
    CREATE TEMPORARY TABLE tmp_GuestbookPostIDs (RowNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, ItemID INT NOT NULL);
    SET @guestbook_sql = CONCAT('INSERT INTO tmp_GuestbookPostIDs (ItemID) ', tsql_to_maria(p_SqlPopulate));
    PREPARE guestbook_stmt FROM @guestbook_sql;
    EXECUTE guestbook_stmt;
    DEALLOCATE PREPARE guestbook_stmt;
    SELECT P.* FROM tmp_GuestbookPostIDs I JOIN pribenix_UserGuestbookPosts P ON P.PostID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        SET @guestbook_sql = tsql_to_maria(p_sqlCount);
        PREPARE guestbook_stmt FROM @guestbook_sql;
        EXECUTE guestbook_stmt;
        DEALLOCATE PREPARE guestbook_stmt;
    END IF;
END
GO

CREATE TABLE pribenix_ClubGuestbooks (
    GuestbookID INT NOT NULL PRIMARY KEY,
    IsActive TINYINT(1) NOT NULL DEFAULT 0,
    EnableAnonymousPosting TINYINT(1) NOT NULL DEFAULT 1,
    PostCount INT NOT NULL DEFAULT 0,
    MostRecentPostDate DATETIME(3) NULL,
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL
)
GO

CREATE TABLE pribenix_ClubGuestbookPosts (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    Depth INT NOT NULL DEFAULT 0,
    ChildCount INT NOT NULL DEFAULT 0,
    ParentIDList VARCHAR(512) NULL,
    GuestbookID INT NOT NULL,
    UserID INT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NULL,
    IsApproved TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NULL,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    KEY IX_pribenix_ClubGuestbookPosts_GuestbookID (GuestbookID)
)
GO

-- The guestbook of an owner (a club, ClubID): GuestbookID is the owner's ID. Action: 1 create, 2 update, 4 delete.
CREATE PROCEDURE pribenix_ClubGuestbook_CreateUpdateDelete(IN p_GuestbookID INT, IN p_Action INT, IN p_IsActive TINYINT(1),
    IN p_MostRecentPostDate DATETIME(3), IN p_EnableAnonymousPosting TINYINT(1), IN p_PostCount INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT IGNORE INTO pribenix_ClubGuestbooks (GuestbookID, IsActive, EnableAnonymousPosting, PostCount, MostRecentPostDate, PropertyNames, PropertyValues)
            VALUES (p_GuestbookID, IFNULL(p_IsActive, 0), IFNULL(p_EnableAnonymousPosting, 1), IFNULL(p_PostCount, 0),
                NULLIF(p_MostRecentPostDate, '1753-01-01'), p_PropertyNames, p_PropertyValues);
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ClubGuestbooks SET IsActive = IFNULL(p_IsActive, 0), EnableAnonymousPosting = IFNULL(p_EnableAnonymousPosting, 1),
            PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
            WHERE GuestbookID = p_GuestbookID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_ClubGuestbookPosts WHERE GuestbookID = p_GuestbookID;
        DELETE FROM pribenix_ClubGuestbooks WHERE GuestbookID = p_GuestbookID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ClubGuestbook_Get(IN p_GuestbookID INT)
BEGIN
    SELECT * FROM pribenix_ClubGuestbooks WHERE GuestbookID = p_GuestbookID;
END
GO

-- A post: created with its guestbook's post count and last post date and its parent's reply count; deleted likewise.
CREATE PROCEDURE pribenix_ClubGuestbookPost_CreateUpdateDelete(IN p_Action INT, INOUT p_PostID INT, IN p_ParentID INT, IN p_Depth INT,
    IN p_ParentIDList VARCHAR(512), IN p_GuestbookID INT, IN p_UserID INT, IN p_Author VARCHAR(256), IN p_Subject VARCHAR(512),
    IN p_Body LONGTEXT, IN p_IsApproved TINYINT(1), IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64),
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    DECLARE v_ParentID INT DEFAULT 0;
    DECLARE v_GuestbookID INT DEFAULT 0;
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ClubGuestbookPosts (ParentID, Depth, ParentIDList, GuestbookID, UserID, Author, Subject, Body, IsApproved,
            AuditingStatus, UserHostAddress, PropertyNames, PropertyValues)
            VALUES (IFNULL(p_ParentID, 0), IFNULL(p_Depth, 0), p_ParentIDList, p_GuestbookID, p_UserID, IFNULL(p_Author, ''),
                IFNULL(p_Subject, ''), p_Body, IFNULL(p_IsApproved, 1), p_AuditingStatus, IFNULL(p_UserHostAddress, ''),
                p_PropertyNames, p_PropertyValues);
        SET p_PostID = LAST_INSERT_ID();
        UPDATE pribenix_ClubGuestbookPosts SET ChildCount = ChildCount + 1 WHERE PostID = IFNULL(p_ParentID, 0);
        INSERT INTO pribenix_ClubGuestbooks (GuestbookID, PostCount, MostRecentPostDate) VALUES (p_GuestbookID, 1, NOW(3))
            ON DUPLICATE KEY UPDATE PostCount = PostCount + 1, MostRecentPostDate = NOW(3);
    ELSEIF p_Action = 4 THEN
        SELECT ParentID, GuestbookID INTO v_ParentID, v_GuestbookID FROM pribenix_ClubGuestbookPosts WHERE PostID = p_PostID;
        DELETE FROM pribenix_ClubGuestbookPosts WHERE PostID = p_PostID;
        IF ROW_COUNT() > 0 THEN
            UPDATE pribenix_ClubGuestbookPosts SET ChildCount = ChildCount - 1 WHERE PostID = v_ParentID AND ChildCount > 0;
            UPDATE pribenix_ClubGuestbooks SET PostCount = PostCount - 1 WHERE GuestbookID = v_GuestbookID AND PostCount > 0;
        END IF;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ClubGuestbookPost_UpdateApprovalStatus(IN p_PostID INT, IN p_IsApproved TINYINT(1))
BEGIN
    UPDATE pribenix_ClubGuestbookPosts SET IsApproved = p_IsApproved WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_ClubGuestbookPost_UpdateAuditingStatus(IN p_PostID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_ClubGuestbookPosts SET AuditingStatus = p_AuditingStatus WHERE PostID = p_PostID;
END
GO

-- Posts older than the given days go; the count of deleted posts is the result.
CREATE PROCEDURE pribenix_ClubGuestbookPosts_BatchDelete(IN p_beforeDays INT)
BEGIN
    DELETE FROM pribenix_ClubGuestbookPosts WHERE PostDate < NOW(3) - INTERVAL p_beforeDays DAY;
    SELECT ROW_COUNT();
END
GO

CREATE PROCEDURE pribenix_ClubGuestbookPost_Get(IN p_PostID INT)
BEGIN
    SELECT * FROM pribenix_ClubGuestbookPosts WHERE PostID = p_PostID;
END
GO

-- Paging: p_SqlPopulate is the T-SQL the provider builds (select Top n P.PostID ...), rewritten by tsql_to_maria.
CREATE PROCEDURE pribenix_ClubGuestbookPosts_Get(IN p_SqlPopulate LONGTEXT, IN p_PageIndex INT, IN p_PageSize INT,
    IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1))
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_GuestbookPostIDs;
    CREATE TEMPORARY TABLE tmp_GuestbookPostIDs (RowNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, ItemID INT NOT NULL);
    SET @guestbook_sql = CONCAT('INSERT INTO tmp_GuestbookPostIDs (ItemID) ', tsql_to_maria(p_SqlPopulate));
    PREPARE guestbook_stmt FROM @guestbook_sql;
    EXECUTE guestbook_stmt;
    DEALLOCATE PREPARE guestbook_stmt;
    SELECT P.* FROM tmp_GuestbookPostIDs I JOIN pribenix_ClubGuestbookPosts P ON P.PostID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        SET @guestbook_sql = tsql_to_maria(p_sqlCount);
        PREPARE guestbook_stmt FROM @guestbook_sql;
        EXECUTE guestbook_stmt;
        DEALLOCATE PREPARE guestbook_stmt;
    END IF;
END
GO

-- ===== Blog =====
-- 博客(Blog, ApplicationID 111): 用户博客、日志、评论、日志标签、评分、足迹、日志类型

-- 通用分页: 取第 p_PageIndex(从0开始)页的 p_SelectFields 列, 至多 p_MaxRecords 条; 总数在 p_TotalRecords
CREATE PROCEDURE pribenix_Common_GetPagingRecords(IN p_PageIndex INT, IN p_PageSize INT, IN p_FromClause VARCHAR(1024), IN p_SelectFields VARCHAR(512),
    IN p_WhereClause VARCHAR(4000), IN p_SortField VARCHAR(256), IN p_SortFieldIsDesc TINYINT(1), IN p_ReturnRecordCount TINYINT(1), IN p_MaxRecords INT,
    OUT p_TotalRecords INT, OUT p_ReverseOrder TINYINT(1))
BEGIN
    DECLARE v_From LONGTEXT DEFAULT CONCAT(' FROM ', tsql_to_maria(p_FromClause),
        IF(IFNULL(TRIM(p_WhereClause), '') = '', '', CONCAT(' WHERE ', tsql_to_maria(p_WhereClause))));
    DECLARE v_Max INT DEFAULT IF(IFNULL(p_MaxRecords, 0) > 0, p_MaxRecords, 2147483647);
    DECLARE v_Offset INT DEFAULT GREATEST(IFNULL(p_PageIndex, 0), 0) * p_PageSize;
    SET p_ReverseOrder = 0;
    SET p_TotalRecords = 0;
    IF IFNULL(p_ReturnRecordCount, 0) = 1 THEN
        SET @pribenix_blog_sql = CONCAT('SELECT COUNT(*) INTO @pribenix_blog_count', v_From);
        PREPARE pribenix_blog_stmt FROM @pribenix_blog_sql;
        EXECUTE pribenix_blog_stmt;
        DEALLOCATE PREPARE pribenix_blog_stmt;
        SET p_TotalRecords = LEAST(@pribenix_blog_count, v_Max);
    END IF;
    SET @pribenix_blog_sql = CONCAT('SELECT ', p_SelectFields, v_From, ' ORDER BY ', tsql_to_maria(p_SortField), IF(p_SortFieldIsDesc = 1, ' DESC', ''),
        ' LIMIT ', v_Offset, ',', GREATEST(LEAST(p_PageSize, v_Max - v_Offset), 0));
    PREPARE pribenix_blog_stmt FROM @pribenix_blog_sql;
    EXECUTE pribenix_blog_stmt;
    DEALLOCATE PREPARE pribenix_blog_stmt;
END
GO

-- 通用分页(排序子句与唯一字段): 取第 p_PageIndex(从0开始)页
CREATE PROCEDURE pribenix_common_GetPagingRecordsWithNotIn(IN p_PageIndex INT, IN p_PageSize INT, IN p_FromClause VARCHAR(1024), IN p_SelectFields VARCHAR(512),
    IN p_WhereClause VARCHAR(4000), IN p_OrderByClause VARCHAR(256), IN p_UniqueField VARCHAR(512), IN p_ReturnRecordCount TINYINT(1), IN p_MaxRecords INT,
    OUT p_TotalRecords INT)
BEGIN
    DECLARE v_From LONGTEXT DEFAULT CONCAT(' FROM ', tsql_to_maria(p_FromClause),
        IF(IFNULL(TRIM(p_WhereClause), '') = '', '', CONCAT(' WHERE ', tsql_to_maria(p_WhereClause))));
    DECLARE v_Max INT DEFAULT IF(IFNULL(p_MaxRecords, 0) > 0, p_MaxRecords, 2147483647);
    DECLARE v_Offset INT DEFAULT GREATEST(IFNULL(p_PageIndex, 0), 0) * p_PageSize;
    SET p_TotalRecords = 0;
    IF IFNULL(p_ReturnRecordCount, 0) = 1 THEN
        SET @pribenix_blog_sql = CONCAT('SELECT COUNT(*) INTO @pribenix_blog_count', v_From);
        PREPARE pribenix_blog_stmt FROM @pribenix_blog_sql;
        EXECUTE pribenix_blog_stmt;
        DEALLOCATE PREPARE pribenix_blog_stmt;
        SET p_TotalRecords = LEAST(@pribenix_blog_count, v_Max);
    END IF;
    SET @pribenix_blog_sql = CONCAT('SELECT ', p_SelectFields, v_From,
        IF(IFNULL(TRIM(p_OrderByClause), '') = '', '', CONCAT(' ORDER BY ', tsql_to_maria(p_OrderByClause))),
        ' LIMIT ', v_Offset, ',', GREATEST(LEAST(p_PageSize, v_Max - v_Offset), 0));
    PREPARE pribenix_blog_stmt FROM @pribenix_blog_sql;
    EXECUTE pribenix_blog_stmt;
    DEALLOCATE PREPARE pribenix_blog_stmt;
END
GO

CREATE TABLE pribenix_BlogSections (
    OwnerUserID INT NOT NULL PRIMARY KEY,
    SectionName VARCHAR(512) NOT NULL DEFAULT '',
    Description VARCHAR(2000) NOT NULL DEFAULT '',
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    EnableSearch TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    MostRecentPostDate DATETIME(3) NULL,
    ThreadCount INT NOT NULL DEFAULT 0,
    CommentCount INT NOT NULL DEFAULT 0,
    Points INT NOT NULL DEFAULT 0,
    HitTimes INT NOT NULL DEFAULT 0,
    StageHitTimes INT NOT NULL DEFAULT 0,
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT ''
)
GO

CREATE TABLE pribenix_BlogThreads (
    ThreadID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerUserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    Excerpt VARCHAR(500) NOT NULL DEFAULT '',
    BlogThreadTypeID INT NOT NULL DEFAULT 0,
    PrivacyStatus INT NOT NULL DEFAULT 30,
    SiteCategoryID INT NOT NULL DEFAULT 0,
    UserCategoryID INT NOT NULL DEFAULT 0,
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    StickyDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    AuditingStatus INT NOT NULL DEFAULT 40,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastRepliedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    CommentCount INT NOT NULL DEFAULT 0,
    HitTimes INT NOT NULL DEFAULT 0,
    RssHitTimes INT NOT NULL DEFAULT 0,
    TotalRatings INT NOT NULL DEFAULT 0,
    RatingCount INT NOT NULL DEFAULT 0,
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_BlogThreads_Owner (OwnerUserID)
)
GO

CREATE TABLE pribenix_BlogComments (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL,
    ParentID INT NOT NULL DEFAULT 0,
    OwnerUserID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(256) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    IsApproved TINYINT(1) NOT NULL DEFAULT 1,
    AuditingStatus INT NOT NULL DEFAULT 40,
    TitleUrl VARCHAR(256) NOT NULL DEFAULT '',
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_BlogComments_Thread (ThreadID)
)
GO

CREATE TABLE pribenix_BlogUserTags (
    TagID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserID INT NOT NULL,
    TagName VARCHAR(64) NOT NULL,
    ItemCount INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UNIQUE KEY IX_pribenix_BlogUserTags_UserTag (UserID, TagName)
)
GO

CREATE TABLE pribenix_BlogThreadsInUserTags (
    ItemID INT NOT NULL,
    TagID INT NOT NULL,
    TagName VARCHAR(64) NOT NULL,
    PRIMARY KEY (ItemID, TagID)
)
GO

CREATE TABLE pribenix_BlogRatings (
    ThreadID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Rate INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (ThreadID, UserID)
)
GO

CREATE PROCEDURE pribenix_BlogSection_CreateUpdateDelete(IN p_Action INT, IN p_OwnerUserID INT, IN p_SectionName VARCHAR(512), IN p_Description VARCHAR(2000),
    IN p_IsActive TINYINT(1), IN p_EnableSearch TINYINT(1), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_BlogSections (OwnerUserID, SectionName, Description, IsActive, EnableSearch, PropertyNames, PropertyValues)
            VALUES (p_OwnerUserID, IFNULL(p_SectionName, ''), IFNULL(p_Description, ''), IFNULL(p_IsActive, 1), IFNULL(p_EnableSearch, 1),
                IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_BlogSections SET SectionName = IFNULL(p_SectionName, ''), Description = IFNULL(p_Description, ''), IsActive = p_IsActive,
            EnableSearch = p_EnableSearch, PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, '')
            WHERE OwnerUserID = p_OwnerUserID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_BlogSections WHERE OwnerUserID = p_OwnerUserID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_BlogSection_Get(IN p_OwnerUserID INT)
BEGIN
    SELECT * FROM pribenix_BlogSections WHERE OwnerUserID = p_OwnerUserID;
END
GO

-- 重新统计用户博客的日志数、评论数及最近发表时间
CREATE PROCEDURE pribenix_BlogSection_ResetStatistics(IN p_OwnerUserID INT)
BEGIN
    UPDATE pribenix_BlogSections SET
        ThreadCount = (SELECT COUNT(*) FROM pribenix_BlogThreads WHERE OwnerUserID = p_OwnerUserID),
        CommentCount = (SELECT COUNT(*) FROM pribenix_BlogComments WHERE OwnerUserID = p_OwnerUserID),
        MostRecentPostDate = (SELECT MAX(PostDate) FROM pribenix_BlogThreads WHERE OwnerUserID = p_OwnerUserID)
        WHERE OwnerUserID = p_OwnerUserID;
END
GO

CREATE PROCEDURE pribenix_BlogThread_CreateUpdate(IN p_Action INT, INOUT p_ThreadID INT, IN p_OwnerUserID INT, IN p_Author VARCHAR(256), IN p_Subject VARCHAR(512),
    IN p_Body LONGTEXT, IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT, IN p_Excerpt VARCHAR(500), IN p_BlogThreadTypeID INT, IN p_PrivacyStatus INT,
    IN p_SiteCategoryID INT, IN p_UserCategoryID INT, IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT, IN p_StickyDate DATETIME(3), IN p_AuditingStatus INT,
    IN p_UserHostAddress VARCHAR(64))
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_BlogThreads (OwnerUserID, Author, Subject, Body, PropertyNames, PropertyValues, Excerpt, BlogThreadTypeID, PrivacyStatus,
            SiteCategoryID, UserCategoryID, IsEssential, SpecialOrder, StickyDate, AuditingStatus, UserHostAddress)
            VALUES (p_OwnerUserID, IFNULL(p_Author, ''), IFNULL(p_Subject, ''), IFNULL(p_Body, ''), IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''),
                IFNULL(p_Excerpt, ''), IFNULL(p_BlogThreadTypeID, 0), IFNULL(p_PrivacyStatus, 30), IFNULL(p_SiteCategoryID, 0), IFNULL(p_UserCategoryID, 0),
                IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0), IFNULL(p_StickyDate, NOW(3)), IFNULL(p_AuditingStatus, 40), IFNULL(p_UserHostAddress, ''));
        SET p_ThreadID = LAST_INSERT_ID();
    ELSE
        UPDATE pribenix_BlogThreads SET Author = IFNULL(p_Author, ''), Subject = IFNULL(p_Subject, ''), Body = IFNULL(p_Body, Body),
            PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, ''), Excerpt = IFNULL(p_Excerpt, ''),
            BlogThreadTypeID = IFNULL(p_BlogThreadTypeID, 0), PrivacyStatus = IFNULL(p_PrivacyStatus, 30), SiteCategoryID = IFNULL(p_SiteCategoryID, 0),
            UserCategoryID = IFNULL(p_UserCategoryID, 0), IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0),
            StickyDate = IFNULL(p_StickyDate, StickyDate), AuditingStatus = IFNULL(p_AuditingStatus, 40)
            WHERE ThreadID = p_ThreadID;
    END IF;
    CALL pribenix_BlogSection_ResetStatistics(p_OwnerUserID);
END
GO

CREATE PROCEDURE pribenix_BlogThread_Delete(IN p_ThreadID INT)
BEGIN
    DECLARE v_OwnerUserID INT;
    SELECT OwnerUserID INTO v_OwnerUserID FROM pribenix_BlogThreads WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_BlogUserTags SET ItemCount = ItemCount - 1
        WHERE TagID IN (SELECT TagID FROM pribenix_BlogThreadsInUserTags WHERE ItemID = p_ThreadID) AND ItemCount > 0;
    DELETE FROM pribenix_BlogThreadsInUserTags WHERE ItemID = p_ThreadID;
    DELETE FROM pribenix_BlogComments WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_BlogRatings WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_BlogThreads WHERE ThreadID = p_ThreadID;
    CALL pribenix_BlogSection_ResetStatistics(v_OwnerUserID);
END
GO

CREATE PROCEDURE pribenix_BlogThread_Get(IN p_threadID INT)
BEGIN
    SELECT * FROM pribenix_BlogThreads WHERE ThreadID = p_threadID;
END
GO

-- 删除用户的博客内容; p_ReassignUserName 是现有用户时把内容转给他
CREATE PROCEDURE pribenix_Blog_DeleteUserAndReassignContent(IN p_UserID INT, IN p_ReassignUserName VARCHAR(64))
BEGIN
    DECLARE v_ReassignUserID INT DEFAULT NULL;
    IF IFNULL(p_ReassignUserName, '') <> '' THEN
        SELECT UserID INTO v_ReassignUserID FROM pribenix_Users WHERE UserName = p_ReassignUserName AND UserID <> p_UserID;
    END IF;
    IF v_ReassignUserID IS NULL THEN
        DELETE FROM pribenix_BlogThreadsInUserTags WHERE ItemID IN (SELECT ThreadID FROM pribenix_BlogThreads WHERE OwnerUserID = p_UserID);
        DELETE FROM pribenix_BlogComments WHERE ThreadID IN (SELECT ThreadID FROM pribenix_BlogThreads WHERE OwnerUserID = p_UserID);
        DELETE FROM pribenix_BlogRatings WHERE ThreadID IN (SELECT ThreadID FROM pribenix_BlogThreads WHERE OwnerUserID = p_UserID);
        DELETE FROM pribenix_BlogThreads WHERE OwnerUserID = p_UserID;
        DELETE FROM pribenix_BlogUserTags WHERE UserID = p_UserID;
        DELETE FROM pribenix_BlogComments WHERE UserID = p_UserID;
    ELSE
        IF NOT EXISTS (SELECT 1 FROM pribenix_BlogSections WHERE OwnerUserID = v_ReassignUserID) THEN
            INSERT INTO pribenix_BlogSections (OwnerUserID, SectionName) VALUES (v_ReassignUserID, p_ReassignUserName);
        END IF;
        UPDATE pribenix_BlogThreads SET OwnerUserID = v_ReassignUserID, Author = p_ReassignUserName WHERE OwnerUserID = p_UserID;
        UPDATE pribenix_BlogComments SET OwnerUserID = v_ReassignUserID WHERE OwnerUserID = p_UserID;
        UPDATE pribenix_BlogComments SET UserID = v_ReassignUserID, Author = p_ReassignUserName WHERE UserID = p_UserID;
        UPDATE pribenix_BlogUserTags SET UserID = v_ReassignUserID WHERE UserID = p_UserID
            AND TagName NOT IN (SELECT TagName FROM (SELECT TagName FROM pribenix_BlogUserTags WHERE UserID = v_ReassignUserID) X);
        DELETE FROM pribenix_BlogUserTags WHERE UserID = p_UserID;
        CALL pribenix_BlogSection_ResetStatistics(v_ReassignUserID);
    END IF;
    DELETE FROM pribenix_BlogSections WHERE OwnerUserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_BlogRating_Rate(IN p_Author VARCHAR(64), IN p_ThreadID INT, IN p_Rate INT, IN p_UserID INT)
BEGIN
    INSERT INTO pribenix_BlogRatings (ThreadID, UserID, Author, Rate) VALUES (p_ThreadID, p_UserID, IFNULL(p_Author, ''), p_Rate)
        ON DUPLICATE KEY UPDATE Rate = p_Rate;
    UPDATE pribenix_BlogThreads SET TotalRatings = (SELECT IFNULL(SUM(Rate), 0) FROM pribenix_BlogRatings WHERE ThreadID = p_ThreadID),
        RatingCount = (SELECT COUNT(*) FROM pribenix_BlogRatings WHERE ThreadID = p_ThreadID) WHERE ThreadID = p_ThreadID;
END
GO

-- 日志的用户标签: 创建(同名已有时返回已有的)、改名、删除
CREATE PROCEDURE pribenix_BlogUserTag_CreateUpdateDelete(IN p_Action INT, INOUT p_TagID INT, IN p_UserID INT, IN p_TagName VARCHAR(64))
BEGIN
    IF p_Action = 1 THEN
        INSERT IGNORE INTO pribenix_BlogUserTags (UserID, TagName) VALUES (p_UserID, p_TagName);
        SELECT TagID INTO p_TagID FROM pribenix_BlogUserTags WHERE UserID = p_UserID AND TagName = p_TagName;
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_BlogUserTags SET TagName = p_TagName WHERE TagID = p_TagID;
        UPDATE pribenix_BlogThreadsInUserTags SET TagName = p_TagName WHERE TagID = p_TagID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_BlogThreadsInUserTags WHERE TagID = p_TagID;
        DELETE FROM pribenix_BlogUserTags WHERE TagID = p_TagID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_BlogUserTags_GetByUserID(IN p_UserID INT)
BEGIN
    SELECT * FROM pribenix_BlogUserTags WHERE UserID = p_UserID ORDER BY TagName;
END
GO

CREATE PROCEDURE pribenix_BlogUserTags_GetByThreadID(IN p_ItemID INT)
BEGIN
    SELECT Tag.*, Item.ItemID FROM pribenix_BlogThreadsInUserTags Item JOIN pribenix_BlogUserTags Tag ON Tag.TagID = Item.TagID
        WHERE Item.ItemID = p_ItemID ORDER BY Tag.TagName;
END
GO

CREATE PROCEDURE pribenix_BlogThreadsInUserTag_Update(IN p_ItemID INT, IN p_TagID INT)
BEGIN
    INSERT IGNORE INTO pribenix_BlogThreadsInUserTags (ItemID, TagID, TagName)
        SELECT p_ItemID, TagID, TagName FROM pribenix_BlogUserTags WHERE TagID = p_TagID;
    UPDATE pribenix_BlogUserTags SET ItemCount = (SELECT COUNT(*) FROM pribenix_BlogThreadsInUserTags WHERE TagID = p_TagID) WHERE TagID = p_TagID;
END
GO

CREATE PROCEDURE pribenix_BlogThreadsInUserTag_Delete(IN p_ItemID INT)
BEGIN
    UPDATE pribenix_BlogUserTags SET ItemCount = ItemCount - 1
        WHERE TagID IN (SELECT TagID FROM pribenix_BlogThreadsInUserTags WHERE ItemID = p_ItemID) AND ItemCount > 0;
    DELETE FROM pribenix_BlogThreadsInUserTags WHERE ItemID = p_ItemID;
END
GO

-- 站点标签(各用户同名标签的汇总)
CREATE PROCEDURE pribenix_BlogSiteTags_Get(IN p_TagNameFilter VARCHAR(64), IN p_SortByUserCount TINYINT(1))
BEGIN
    SELECT U.TagName, CAST(SUM(U.ItemCount) AS INT) AS ItemCount, CAST(COUNT(*) AS INT) AS UserCount, MAX(U.DateCreated) AS LastModified
        FROM pribenix_BlogUserTags U
        WHERE IFNULL(p_TagNameFilter, '') = '' OR U.TagName LIKE CONCAT('%', p_TagNameFilter, '%')
        GROUP BY U.TagName
        ORDER BY IF(p_SortByUserCount = 1, COUNT(*), SUM(U.ItemCount)) DESC, U.TagName;
END
GO

CREATE PROCEDURE pribenix_BlogSiteTag_Delete(IN p_TagName VARCHAR(64))
BEGIN
    DELETE FROM pribenix_BlogThreadsInUserTags WHERE TagName = p_TagName;
    DELETE FROM pribenix_BlogUserTags WHERE TagName = p_TagName;
END
GO


CREATE PROCEDURE pribenix_BlogComment_Get(IN p_PostID INT)
BEGIN
    SELECT * FROM pribenix_BlogComments WHERE PostID = p_PostID;
END
GO

-- 推荐到群组的日志(没有首个提交的博客页面推荐日志: 由数据库输入)
CREATE TABLE pribenix_ClubCommendBlogThreads (
    CommendID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL,
    ClubID INT NOT NULL,
    Commender VARCHAR(256) NOT NULL DEFAULT '',
    CommenderUserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    AuthorUserID INT NOT NULL DEFAULT 0,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    ClubApplicationCommendStatus INT NOT NULL DEFAULT 0,
    AuditingStatus INT NOT NULL DEFAULT 40,
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    CommendedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_ClubCommendBlogThreads_Club (ClubID)
)
GO

CREATE PROCEDURE pribenix_ClubCommendBlogThread_CreateUpdateDelete(IN p_Action INT, INOUT p_CommendID INT, IN p_ThreadID INT, IN p_ClubID INT,
    IN p_Commender VARCHAR(256), IN p_CommenderUserID INT, IN p_Author VARCHAR(256), IN p_AuthorUserID INT, IN p_Subject VARCHAR(512),
    IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT, IN p_ClubApplicationCommendStatus INT, IN p_AuditingStatus INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ClubCommendBlogThreads (ThreadID, ClubID, Commender, CommenderUserID, Author, AuthorUserID, Subject, IsEssential,
            SpecialOrder, ClubApplicationCommendStatus, AuditingStatus, PropertyNames, PropertyValues)
            VALUES (p_ThreadID, p_ClubID, IFNULL(p_Commender, ''), IFNULL(p_CommenderUserID, 0), IFNULL(p_Author, ''), IFNULL(p_AuthorUserID, 0),
                    IFNULL(p_Subject, ''), IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0), IFNULL(p_ClubApplicationCommendStatus, 0),
                    IFNULL(p_AuditingStatus, 40), p_PropertyNames, p_PropertyValues);
        SET p_CommendID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ClubCommendBlogThreads SET ThreadID = p_ThreadID, ClubID = p_ClubID, Commender = IFNULL(p_Commender, ''),
            CommenderUserID = IFNULL(p_CommenderUserID, 0), Author = IFNULL(p_Author, ''), AuthorUserID = IFNULL(p_AuthorUserID, 0),
            Subject = IFNULL(p_Subject, ''), IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0),
            ClubApplicationCommendStatus = IFNULL(p_ClubApplicationCommendStatus, 0), AuditingStatus = IFNULL(p_AuditingStatus, 40),
            PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
            WHERE CommendID = p_CommendID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_ClubCommendBlogThreads WHERE CommendID = p_CommendID;
    END IF;
    SET p_CommendID = IFNULL(p_CommendID, 0);
END
GO

CREATE PROCEDURE pribenix_ClubCommendBlogThread_Get(IN p_CommendID INT)
BEGIN
    SELECT * FROM pribenix_ClubCommendBlogThreads WHERE CommendID = p_CommendID;
END
GO

-- 一页推荐(p_SqlPopulate 选出 CommendID, 展开为整行)及总数
CREATE PROCEDURE pribenix_ClubCommendBlogThreads_Get(IN p_SqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_Bookmark_PageIDs(p_SqlPopulate, p_PageIndex, p_PageSize);
    SELECT T2.* FROM pribenix_tmp_PageIDs T INNER JOIN pribenix_ClubCommendBlogThreads T2 ON T2.CommendID = T.ID ORDER BY T.RowNo;
    CALL pribenix_Bookmark_PageCount(p_sqlCount, p_returnRecordCount);
END
GO

-- ===== Forum =====
-- 论坛分区表 pribenix_ForumSectionGroups 及 pribenix_ForumSectionGroup_Get 在应用支撑服务与群组一节中
CREATE TABLE pribenix_ForumSections (
    SectionID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    GroupID INT NOT NULL DEFAULT 0,
    ParentIDList VARCHAR(512) NOT NULL DEFAULT '',
    ChildCount INT NOT NULL DEFAULT 0,
    Depth INT NOT NULL DEFAULT 0,
    SectionName VARCHAR(256) NOT NULL DEFAULT '',
    Description VARCHAR(2000) NOT NULL DEFAULT '',
    ForumType INT NOT NULL DEFAULT 0,
    DisplayOrder INT NOT NULL DEFAULT 0,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    EnaleSearch TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    ThreadCount INT NOT NULL DEFAULT 0,
    PostCount INT NOT NULL DEFAULT 0,
    TodayPostCount INT NOT NULL DEFAULT 0,
    ThreadCategoryStatus INT NOT NULL DEFAULT 0,
    LogoUrl VARCHAR(512) NOT NULL DEFAULT '',
    EnableAnonymousPosting TINYINT(1) NOT NULL DEFAULT 0,
    InheriteModerator TINYINT(1) NOT NULL DEFAULT 1,
    EnableRSS TINYINT(1) NOT NULL DEFAULT 1,
    MostRecentPostAuthor VARCHAR(256) NULL,
    MostRecentPostAuthorID INT NULL,
    MostRecentPostDate DATETIME(3) NULL,
    MostRecentPostID INT NULL,
    MostRecentPostSubject VARCHAR(256) NULL,
    MostRecentThreadID INT NULL,
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    KEY IX_pribenix_ForumSections_GroupID (GroupID)
)
GO

CREATE TABLE pribenix_ForumModerators (
    SectionID INT NOT NULL,
    UserID INT NOT NULL,
    Inherited TINYINT(1) NOT NULL DEFAULT 0,
    PRIMARY KEY (SectionID, UserID)
)
GO

CREATE TABLE pribenix_ForumThreads (
    ThreadID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PostID INT NOT NULL DEFAULT 0,
    SectionID INT NOT NULL,
    GroupID INT NOT NULL DEFAULT 0,
    CategoryID INT NOT NULL DEFAULT 0,
    UserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(256) NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    Price INT NOT NULL DEFAULT 0,
    LastRepliedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    MostRecentPostAuthor VARCHAR(256) NULL,
    MostRecentPostAuthorID INT NULL,
    MostRecentPostID INT NULL,
    IsLocked TINYINT(1) NOT NULL DEFAULT 0,
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    IsSticky TINYINT(1) NOT NULL DEFAULT 0,
    StickyDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    ThreadStatus INT NOT NULL DEFAULT 0,
    EmoticonID INT NOT NULL DEFAULT 0,
    HitTimes INT NOT NULL DEFAULT 0,
    ReplyCount INT NOT NULL DEFAULT 0,
    RssViewTimes INT NOT NULL DEFAULT 0,
    RatingSum INT NOT NULL DEFAULT 0,
    TotalRatings INT NOT NULL DEFAULT 0,
    IsHidden TINYINT(1) NOT NULL DEFAULT 0,
    HighlightDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    StageHitTimes INT NOT NULL DEFAULT 0,
    StampID INT NOT NULL DEFAULT 0,
    KEY IX_pribenix_ForumThreads_SectionID (SectionID),
    KEY IX_pribenix_ForumThreads_UserID (UserID)
)
GO

CREATE TABLE pribenix_ForumPosts (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    ThreadID INT NOT NULL,
    SectionID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(256) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    AuditingStatus INT NOT NULL DEFAULT 40,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    HighlightStyle VARCHAR(256) NOT NULL DEFAULT '',
    AttachmentFilename VARCHAR(512) NOT NULL DEFAULT '',
    PropertyNames LONGTEXT NULL,
    PropertyValues LONGTEXT NULL,
    KEY IX_pribenix_ForumPosts_ThreadID (ThreadID),
    KEY IX_pribenix_ForumPosts_UserID (UserID)
)
GO

CREATE TABLE pribenix_ForumThreadCategories (
    CategoryID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    SectionID INT NOT NULL,
    CategoryName VARCHAR(256) NOT NULL DEFAULT '',
    CategoryDescription VARCHAR(1024) NOT NULL DEFAULT '',
    DisplayOrder INT NOT NULL DEFAULT 0
)
GO

CREATE TABLE pribenix_ForumUserData (
    UserID INT NOT NULL PRIMARY KEY,
    ThreadCount INT NOT NULL DEFAULT 0,
    PostCount INT NOT NULL DEFAULT 0,
    ExperiencePoints INT NOT NULL DEFAULT 0,
    Signature VARCHAR(2000) NOT NULL DEFAULT ''
)
GO

CREATE TABLE pribenix_ForumThreadRatings (
    ThreadID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Rate INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (ThreadID, UserID)
)
GO

CREATE TABLE pribenix_ForumThreadExchanges (
    ThreadID INT NOT NULL,
    UserID INT NOT NULL,
    UserName VARCHAR(256) NOT NULL DEFAULT '',
    Price INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (ThreadID, UserID)
)
GO

CREATE TABLE pribenix_ForumAttachments (
    AttachmentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    PostID INT NOT NULL DEFAULT 0,
    SectionID INT NOT NULL DEFAULT 0,
    UserID INT NOT NULL,
    FileName VARCHAR(512) NOT NULL DEFAULT '',
    FriendlyFileName VARCHAR(512) NOT NULL DEFAULT '',
    ContentType VARCHAR(64) NOT NULL DEFAULT '',
    ContentSize INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    IsRemote TINYINT(1) NOT NULL DEFAULT 0,
    IsHidden TINYINT(1) NOT NULL DEFAULT 0,
    Price INT NOT NULL DEFAULT 0,
    DownloadCount INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_ForumAttachments_PostID (PostID)
)
GO

-- 购买出售附件的记录（没有写入它的界面：付款记录由数据库中录入）
CREATE TABLE pribenix_ForumAttachmentPayRecords (
    AttachmentID INT NOT NULL,
    UserID INT NOT NULL,
    Price INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PRIMARY KEY (AttachmentID, UserID)
)
GO

CREATE TABLE pribenix_ForumAttachmentDownloads (
    RecordID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    AttachmentID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    DownloadDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_ForumAttachmentDownloads_AttachmentID (AttachmentID)
)
GO

-- 版块
CREATE PROCEDURE pribenix_ForumSection_Create(OUT p_SectionID INT, IN p_ParentID INT, IN p_GroupID INT, IN p_ParentIDList VARCHAR(512), IN p_Depth INT,
    IN p_SectionName VARCHAR(256), IN p_Description VARCHAR(2000), IN p_ForumType INT, IN p_DisplayOrder INT, IN p_IsActive TINYINT(1), IN p_EnaleSearch TINYINT(1),
    IN p_ThreadCategoryStatus INT, IN p_LogoUrl VARCHAR(512), IN p_EnableAnonymousPosting TINYINT(1), IN p_InheriteModerator TINYINT(1), IN p_EnableRSS TINYINT(1),
    IN p_ClubID INT, IN p_ClubPresentAreaID INT, IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    DECLARE v_GroupID INT DEFAULT IFNULL(p_GroupID, 0);
    -- 圈子的版块：没有版块组时先建圈子的版块组
    IF v_GroupID <= 0 AND IFNULL(p_ClubID, 0) > 0 THEN
        SELECT IFNULL(MAX(GroupID), 0) INTO v_GroupID FROM pribenix_ForumSectionGroups WHERE OwnerID = p_ClubID AND PresentAreaID = p_ClubPresentAreaID;
        IF v_GroupID <= 0 THEN
            INSERT INTO pribenix_ForumSectionGroups (OwnerID, GroupName, PresentAreaID)
                SELECT p_ClubID, IFNULL((SELECT ClubName FROM pribenix_Clubs WHERE ClubID = p_ClubID), ''), p_ClubPresentAreaID;
            SET v_GroupID = LAST_INSERT_ID();
        END IF;
    END IF;
    INSERT INTO pribenix_ForumSections (ParentID, GroupID, ParentIDList, Depth, SectionName, Description, ForumType, DisplayOrder, IsActive, EnaleSearch,
        ThreadCategoryStatus, LogoUrl, EnableAnonymousPosting, InheriteModerator, EnableRSS, PropertyNames, PropertyValues)
    VALUES (p_ParentID, v_GroupID, p_ParentIDList, p_Depth, p_SectionName, p_Description, p_ForumType, p_DisplayOrder, p_IsActive, p_EnaleSearch,
        p_ThreadCategoryStatus, p_LogoUrl, p_EnableAnonymousPosting, p_InheriteModerator, p_EnableRSS, p_PropertyNames, p_PropertyValues);
    SET p_SectionID = LAST_INSERT_ID();
    IF p_ParentID > 0 THEN
        UPDATE pribenix_ForumSections SET ChildCount = ChildCount + 1 WHERE SectionID = p_ParentID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ForumSection_Update(IN p_SectionID INT, IN p_ParentID INT, IN p_GroupID INT, IN p_ParentIDList VARCHAR(512), IN p_Depth INT,
    IN p_SectionName VARCHAR(256), IN p_Description VARCHAR(2000), IN p_ForumType INT, IN p_DisplayOrder INT, IN p_IsActive TINYINT(1), IN p_EnaleSearch TINYINT(1),
    IN p_ThreadCategoryStatus INT, IN p_LogoUrl VARCHAR(512), IN p_EnableAnonymousPosting TINYINT(1), IN p_InheriteModerator TINYINT(1), IN p_EnableRSS TINYINT(1),
    IN p_ClubID INT, IN p_ClubPresentAreaID INT, IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    UPDATE pribenix_ForumSections SET ParentID = p_ParentID, GroupID = p_GroupID, ParentIDList = p_ParentIDList, Depth = p_Depth, SectionName = p_SectionName,
        Description = p_Description, ForumType = p_ForumType, DisplayOrder = p_DisplayOrder, IsActive = p_IsActive, EnaleSearch = p_EnaleSearch,
        ThreadCategoryStatus = p_ThreadCategoryStatus, LogoUrl = p_LogoUrl, EnableAnonymousPosting = p_EnableAnonymousPosting,
        InheriteModerator = p_InheriteModerator, EnableRSS = p_EnableRSS, PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
    WHERE SectionID = p_SectionID;
END
GO

CREATE PROCEDURE pribenix_ForumSection_Delete(IN p_SectionID INT)
BEGIN
    UPDATE pribenix_ForumSections SET ChildCount = ChildCount - 1
        WHERE SectionID = (SELECT ParentID FROM (SELECT ParentID FROM pribenix_ForumSections WHERE SectionID = p_SectionID) S);
    DELETE FROM pribenix_ForumModerators WHERE SectionID = p_SectionID;
    DELETE FROM pribenix_ForumThreadCategories WHERE SectionID = p_SectionID;
    DELETE FROM pribenix_ForumSections WHERE SectionID = p_SectionID;
END
GO

-- 合并版块：主题、贴子、子版块并入目标版块，然后删除来源版块
CREATE PROCEDURE pribenix_ForumSection_Merge(IN p_FromSectionID INT, IN p_ToSectionID INT)
BEGIN
    UPDATE pribenix_ForumThreads SET SectionID = p_ToSectionID WHERE SectionID = p_FromSectionID;
    UPDATE pribenix_ForumPosts SET SectionID = p_ToSectionID WHERE SectionID = p_FromSectionID;
    UPDATE pribenix_ForumAttachments SET SectionID = p_ToSectionID WHERE SectionID = p_FromSectionID;
    UPDATE pribenix_ForumSections SET ParentID = p_ToSectionID WHERE ParentID = p_FromSectionID;
    CALL pribenix_ForumSection_Delete(p_FromSectionID);
    CALL pribenix_ForumSections_ResetStatistics(CONCAT(p_ToSectionID));
END
GO

CREATE PROCEDURE pribenix_ForumSection_Move(IN p_FromSectionID INT, IN p_ToSectionID INT)
BEGIN
    UPDATE pribenix_ForumSections SET ChildCount = ChildCount - 1
        WHERE SectionID = (SELECT ParentID FROM (SELECT ParentID FROM pribenix_ForumSections WHERE SectionID = p_FromSectionID) S);
    UPDATE pribenix_ForumSections SET ParentID = p_ToSectionID WHERE SectionID = p_FromSectionID;
    UPDATE pribenix_ForumSections SET ChildCount = ChildCount + 1 WHERE SectionID = p_ToSectionID;
END
GO

CREATE PROCEDURE pribenix_ForumSection_GetGroupID(IN p_SectionID INT)
BEGIN
    SELECT GroupID FROM pribenix_ForumSections WHERE SectionID = p_SectionID;
END
GO

CREATE PROCEDURE pribenix_ForumSections_GetOfGroup(IN p_GroupID INT)
BEGIN
    SELECT * FROM pribenix_ForumSections WHERE GroupID = p_GroupID ORDER BY Depth, DisplayOrder, SectionID;
    SELECT M.SectionID, M.UserID, M.Inherited, U.UserName, '' AS CommonName, U.DisplayName AS NickName
        FROM pribenix_ForumModerators M
        JOIN pribenix_ForumSections S ON S.SectionID = M.SectionID
        JOIN pribenix_Users U ON U.UserID = M.UserID
        WHERE S.GroupID = p_GroupID;
END
GO

CREATE PROCEDURE pribenix_ForumSections_ResetStatistics(IN p_SectionIDs VARCHAR(4000))
BEGIN
    UPDATE pribenix_ForumSections S SET
        ThreadCount = (SELECT COUNT(*) FROM pribenix_ForumThreads T WHERE T.SectionID = S.SectionID),
        PostCount = (SELECT COUNT(*) FROM pribenix_ForumPosts P WHERE P.SectionID = S.SectionID),
        TodayPostCount = (SELECT COUNT(*) FROM pribenix_ForumPosts P WHERE P.SectionID = S.SectionID AND P.PostDate >= CURDATE())
    WHERE FIND_IN_SET(S.SectionID, p_SectionIDs) > 0;
END
GO

-- 版块组
CREATE PROCEDURE pribenix_ForumSectionGroup_CreateUpdateDelete(IN p_Action INT, INOUT p_GroupID INT, IN p_OwnerID INT, IN p_GroupName VARCHAR(256),
    IN p_PresentAreaID INT, IN p_DisplayOrder INT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ForumSectionGroups (OwnerID, GroupName, PresentAreaID, DisplayOrder) VALUES (p_OwnerID, p_GroupName, p_PresentAreaID, p_DisplayOrder);
        SET p_GroupID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ForumSectionGroups SET OwnerID = p_OwnerID, GroupName = p_GroupName, PresentAreaID = p_PresentAreaID, DisplayOrder = p_DisplayOrder
            WHERE GroupID = p_GroupID;
    ELSE
        DELETE FROM pribenix_ForumSectionGroups WHERE GroupID = p_GroupID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ForumSectionGroup_GetIDByOwnerID(IN p_OwnerID INT)
BEGIN
    SELECT GroupID FROM pribenix_ForumSectionGroups WHERE OwnerID = p_OwnerID ORDER BY GroupID LIMIT 1;
END
GO

CREATE PROCEDURE pribenix_ForumSectionGroups_GetSiteGroupIDs(IN p_PresentAreaID INT)
BEGIN
    SELECT GroupID FROM pribenix_ForumSectionGroups WHERE PresentAreaID = p_PresentAreaID ORDER BY DisplayOrder, GroupID;
END
GO

CREATE PROCEDURE pribenix_ForumSectionGroups_ResetStatistics(IN p_GroupIDs VARCHAR(4000))
BEGIN
    UPDATE pribenix_ForumSectionGroups G SET
        ThreadCount = (SELECT COUNT(*) FROM pribenix_ForumThreads T WHERE T.GroupID = G.GroupID),
        PostCount = (SELECT COUNT(*) FROM pribenix_ForumPosts P JOIN pribenix_ForumThreads T ON T.ThreadID = P.ThreadID WHERE T.GroupID = G.GroupID)
    WHERE FIND_IN_SET(G.GroupID, p_GroupIDs) > 0;
END
GO

-- 主题：主题行及其主题贴（ParentID 为0的贴子）
CREATE PROCEDURE pribenix_ForumThread_Create(OUT p_ThreadID INT, OUT p_PostID INT, IN p_SectionID INT, IN p_CategoryID INT, IN p_UserID INT,
    IN p_Author VARCHAR(256), IN p_Subject VARCHAR(256), IN p_Body LONGTEXT, IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64), IN p_Price INT,
    IN p_IsHidden TINYINT(1), IN p_IsSticky TINYINT(1), IN p_IsEssential TINYINT(1), IN p_IsLocked TINYINT(1), IN p_ThreadStatus INT, IN p_EmoticonID INT,
    IN p_HighlightStyle VARCHAR(256), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    INSERT INTO pribenix_ForumThreads (SectionID, GroupID, CategoryID, UserID, Author, Subject, AuditingStatus, Price, IsHidden, IsSticky, IsEssential, IsLocked,
        ThreadStatus, EmoticonID)
    SELECT p_SectionID, IFNULL((SELECT GroupID FROM pribenix_ForumSections WHERE SectionID = p_SectionID), 0), p_CategoryID, p_UserID, p_Author, p_Subject,
        p_AuditingStatus, p_Price, p_IsHidden, p_IsSticky, p_IsEssential, p_IsLocked, p_ThreadStatus, p_EmoticonID;
    SET p_ThreadID = LAST_INSERT_ID();
    INSERT INTO pribenix_ForumPosts (ParentID, ThreadID, SectionID, UserID, Author, Subject, Body, AuditingStatus, UserHostAddress, HighlightStyle, PropertyNames, PropertyValues)
        VALUES (0, p_ThreadID, p_SectionID, p_UserID, p_Author, p_Subject, p_Body, p_AuditingStatus, p_UserHostAddress, p_HighlightStyle, p_PropertyNames, p_PropertyValues);
    SET p_PostID = LAST_INSERT_ID();
    UPDATE pribenix_ForumThreads SET PostID = p_PostID WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_ForumSections SET ThreadCount = ThreadCount + 1, PostCount = PostCount + 1, TodayPostCount = TodayPostCount + 1,
        MostRecentPostAuthor = p_Author, MostRecentPostAuthorID = p_UserID, MostRecentPostDate = NOW(3), MostRecentPostID = p_PostID,
        MostRecentPostSubject = p_Subject, MostRecentThreadID = p_ThreadID
        WHERE SectionID = p_SectionID;
    INSERT INTO pribenix_ForumUserData (UserID, ThreadCount, PostCount) VALUES (p_UserID, 1, 1)
        ON DUPLICATE KEY UPDATE ThreadCount = ThreadCount + 1, PostCount = PostCount + 1;
END
GO

CREATE PROCEDURE pribenix_ForumThread_Update(IN p_ThreadID INT, IN p_PostID INT, IN p_SectionID INT, IN p_CategoryID INT, IN p_UserID INT,
    IN p_Author VARCHAR(256), IN p_Subject VARCHAR(256), IN p_Body LONGTEXT, IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64), IN p_Price INT,
    IN p_IsHidden TINYINT(1), IN p_IsSticky TINYINT(1), IN p_IsEssential TINYINT(1), IN p_IsLocked TINYINT(1), IN p_ThreadStatus INT, IN p_EmoticonID INT,
    IN p_HighlightStyle VARCHAR(256), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    UPDATE pribenix_ForumThreads SET CategoryID = p_CategoryID, Subject = p_Subject, AuditingStatus = p_AuditingStatus, Price = p_Price, IsHidden = p_IsHidden,
        IsSticky = p_IsSticky, IsEssential = p_IsEssential, IsLocked = p_IsLocked, ThreadStatus = p_ThreadStatus, EmoticonID = p_EmoticonID
        WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_ForumPosts SET Subject = p_Subject, Body = p_Body, AuditingStatus = p_AuditingStatus, HighlightStyle = p_HighlightStyle,
        PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
        WHERE PostID = (SELECT PostID FROM pribenix_ForumThreads WHERE ThreadID = p_ThreadID);
END
GO

CREATE PROCEDURE pribenix_ForumThread_Delete(IN p_ThreadID INT)
BEGIN
    DECLARE v_SectionID INT DEFAULT 0;
    DECLARE v_PostCount INT DEFAULT 0;
    SELECT SectionID INTO v_SectionID FROM pribenix_ForumThreads WHERE ThreadID = p_ThreadID;
    SELECT COUNT(*) INTO v_PostCount FROM pribenix_ForumPosts WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_ForumPosts WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_ForumThreadRatings WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_ForumThreadExchanges WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_ForumThreads WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_ForumSections SET ThreadCount = GREATEST(ThreadCount - 1, 0), PostCount = GREATEST(PostCount - v_PostCount, 0) WHERE SectionID = v_SectionID;
END
GO

CREATE PROCEDURE pribenix_ForumThread_Move(IN p_ThreadID INT, IN p_SectionID INT)
BEGIN
    UPDATE pribenix_ForumThreads SET SectionID = p_SectionID, GroupID = IFNULL((SELECT GroupID FROM pribenix_ForumSections WHERE SectionID = p_SectionID), GroupID)
        WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_ForumPosts SET SectionID = p_SectionID WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThreads_Merge(IN p_SectionIDs VARCHAR(4000), IN p_GroupID INT)
BEGIN
    UPDATE pribenix_ForumThreads SET GroupID = p_GroupID WHERE FIND_IN_SET(SectionID, p_SectionIDs) > 0;
END
GO

CREATE PROCEDURE pribenix_ForumThread_SetEssential(IN p_ThreadID INT, IN p_IsEssential TINYINT(1))
BEGIN
    UPDATE pribenix_ForumThreads SET IsEssential = p_IsEssential WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThread_SetLock(IN p_ThreadID INT, IN p_IsLocked TINYINT(1))
BEGIN
    UPDATE pribenix_ForumThreads SET IsLocked = p_IsLocked WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThread_SetStamp(IN p_ThreadID INT, IN p_StampID INT)
BEGIN
    UPDATE pribenix_ForumThreads SET StampID = p_StampID WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThread_Get(IN p_ThreadID INT)
BEGIN
    SELECT T.*, P.ParentID, P.Body, P.UserHostAddress, P.HighlightStyle, P.AttachmentFilename, P.PropertyNames, P.PropertyValues,
        IFNULL((SELECT MAX(X.ThreadID) FROM pribenix_ForumThreads X WHERE X.SectionID = T.SectionID AND X.ThreadID < T.ThreadID), 0) AS PrevThreadID,
        IFNULL((SELECT MIN(X.ThreadID) FROM pribenix_ForumThreads X WHERE X.SectionID = T.SectionID AND X.ThreadID > T.ThreadID), 0) AS NextThreadID
    FROM pribenix_ForumThreads T JOIN pribenix_ForumPosts P ON P.PostID = T.PostID
    WHERE T.ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThread_IncreaseViewCounts(IN p_ThreadID INT, IN p_RssViews INT, IN p_WebViews INT)
BEGIN
    UPDATE pribenix_ForumThreads SET RssViewTimes = RssViewTimes + p_RssViews, HitTimes = HitTimes + p_WebViews, StageHitTimes = StageHitTimes + p_WebViews
        WHERE ThreadID = p_ThreadID;
END
GO

-- 取主题ID：审核状态参数为 AuditingStatusesForDisplay（NULL 或0为全部，个位为9时取大于它的状态，否则取等于它的状态）
CREATE PROCEDURE pribenix_ForumThreads_GetUserThreadIDs(IN p_UserID INT, IN p_GroupID INT, IN p_IsFriend TINYINT(1), IN p_PresentAreaID INT,
    IN p_AuditingStatus INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT T.ThreadID FROM pribenix_ForumThreads T LEFT JOIN pribenix_ForumSectionGroups G ON G.GroupID = T.GroupID
    WHERE (IFNULL(p_IsFriend, 0) = 0 AND T.UserID = p_UserID
           OR p_IsFriend = 1 AND T.UserID IN (SELECT FriendUserID FROM pribenix_Friends WHERE UserID = p_UserID))
      AND (p_GroupID IS NULL OR T.GroupID = p_GroupID)
      AND (p_PresentAreaID IS NULL OR G.PresentAreaID = p_PresentAreaID)
      AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND T.AuditingStatus > p_AuditingStatus) OR (p_AuditingStatus % 10 <> 9 AND T.AuditingStatus = p_AuditingStatus))
    ORDER BY T.ThreadID DESC LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumThreads_GetIDsSortBy(IN p_SortBy INT, IN p_GroupID INT, IN p_PresentAreaID INT, IN p_IsEssential TINYINT(1), IN p_MaxRecords INT,
    IN p_AuditingStatus INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT T.ThreadID FROM pribenix_ForumThreads T JOIN pribenix_ForumSectionGroups G ON G.GroupID = T.GroupID
    WHERE (p_GroupID IS NULL OR T.GroupID = p_GroupID)
      AND G.PresentAreaID = p_PresentAreaID
      AND (p_IsEssential IS NULL OR T.IsEssential = p_IsEssential)
      AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND T.AuditingStatus > p_AuditingStatus) OR (p_AuditingStatus % 10 <> 9 AND T.AuditingStatus = p_AuditingStatus))
    ORDER BY CASE p_SortBy WHEN 2 THEN T.HitTimes WHEN 3 THEN T.ReplyCount ELSE 0 END DESC,
        CASE p_SortBy WHEN 1 THEN T.LastRepliedDate WHEN 4 THEN T.StickyDate ELSE T.PostDate END DESC, T.ThreadID DESC
    LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumThreads_GetIDsOfSection(IN p_SectionID INT, IN p_CategoryID INT, IN p_IsSticky TINYINT(1), IN p_DateScope INT, IN p_SortBy INT,
    IN p_IsEssential TINYINT(1), IN p_AuditingStatus INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT T.ThreadID FROM pribenix_ForumThreads T
    WHERE T.SectionID = p_SectionID
      AND (p_CategoryID IS NULL OR T.CategoryID = p_CategoryID)
      AND (p_IsSticky IS NULL OR T.IsSticky = p_IsSticky)
      AND (p_DateScope IS NULL OR T.PostDate >= DATE_SUB(NOW(3), INTERVAL p_DateScope DAY))
      AND (p_IsEssential IS NULL OR T.IsEssential = p_IsEssential)
      AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND T.AuditingStatus > p_AuditingStatus) OR (p_AuditingStatus % 10 <> 9 AND T.AuditingStatus = p_AuditingStatus))
    ORDER BY CASE p_SortBy WHEN 2 THEN T.HitTimes WHEN 3 THEN T.ReplyCount ELSE 0 END DESC,
        CASE p_SortBy WHEN 1 THEN T.LastRepliedDate WHEN 4 THEN T.StickyDate ELSE T.PostDate END DESC, T.ThreadID DESC
    LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumThreads_GetIDsForManage(IN p_SubjectKeyword VARCHAR(4000), IN p_GroupID INT, IN p_SectionID INT, IN p_UserID INT,
    IN p_PresentAreaID INT, IN p_AuditingStatus INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT T.ThreadID FROM pribenix_ForumThreads T LEFT JOIN pribenix_ForumSectionGroups G ON G.GroupID = T.GroupID
    WHERE (IFNULL(p_SubjectKeyword, '') = '' OR T.Subject LIKE CONCAT('%', p_SubjectKeyword, '%'))
      AND (p_GroupID IS NULL OR T.GroupID = p_GroupID)
      AND (p_SectionID IS NULL OR T.SectionID = p_SectionID)
      AND (p_UserID IS NULL OR T.UserID = p_UserID)
      AND (p_PresentAreaID IS NULL OR G.PresentAreaID = p_PresentAreaID)
      AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND T.AuditingStatus > p_AuditingStatus) OR (p_AuditingStatus % 10 <> 9 AND T.AuditingStatus = p_AuditingStatus))
    ORDER BY T.ThreadID DESC LIMIT v_Max;
END
GO

-- 主题分类
CREATE PROCEDURE pribenix_ForumThreadCategories_GetOfSection(IN p_SectionID INT)
BEGIN
    SELECT C.*, (SELECT COUNT(*) FROM pribenix_ForumThreads T WHERE T.CategoryID = C.CategoryID) AS ThreadCount
        FROM pribenix_ForumThreadCategories C WHERE C.SectionID = p_SectionID ORDER BY C.DisplayOrder, C.CategoryID;
END
GO

CREATE PROCEDURE pribenix_ForumThreadCategory_Get(IN p_CategoryID INT)
BEGIN
    SELECT C.*, (SELECT COUNT(*) FROM pribenix_ForumThreads T WHERE T.CategoryID = C.CategoryID) AS ThreadCount
        FROM pribenix_ForumThreadCategories C WHERE C.CategoryID = p_CategoryID;
END
GO

CREATE PROCEDURE pribenix_ForumThreadCategory_Delete(IN p_CategoryID INT)
BEGIN
    UPDATE pribenix_ForumThreads SET CategoryID = 0 WHERE CategoryID = p_CategoryID;
    DELETE FROM pribenix_ForumThreadCategories WHERE CategoryID = p_CategoryID;
END
GO

CREATE PROCEDURE pribenix_ForumThreadCategory_CreateUpdate(INOUT p_CategoryID INT, IN p_SectionID INT, IN p_CategoryName VARCHAR(256),
    IN p_CategoryDescription VARCHAR(1024), IN p_DisplayOrder INT)
BEGIN
    IF IFNULL(p_CategoryID, 0) <= 0 THEN
        INSERT INTO pribenix_ForumThreadCategories (SectionID, CategoryName, CategoryDescription, DisplayOrder)
            VALUES (p_SectionID, p_CategoryName, p_CategoryDescription, p_DisplayOrder);
        SET p_CategoryID = LAST_INSERT_ID();
    ELSE
        UPDATE pribenix_ForumThreadCategories SET SectionID = p_SectionID, CategoryName = p_CategoryName, CategoryDescription = p_CategoryDescription,
            DisplayOrder = p_DisplayOrder WHERE CategoryID = p_CategoryID;
    END IF;
END
GO

-- 贴子
CREATE PROCEDURE pribenix_ForumPost_Create(OUT p_PostID INT, IN p_ParentID INT, IN p_ThreadID INT, IN p_SectionID INT, IN p_UserID INT, IN p_Author VARCHAR(256),
    IN p_Subject VARCHAR(256), IN p_Body LONGTEXT, IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64), IN p_HighlightStyle VARCHAR(256),
    IN p_AttachmentFilename VARCHAR(512), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    INSERT INTO pribenix_ForumPosts (ParentID, ThreadID, SectionID, UserID, Author, Subject, Body, AuditingStatus, UserHostAddress, HighlightStyle,
        AttachmentFilename, PropertyNames, PropertyValues)
    VALUES (p_ParentID, p_ThreadID, p_SectionID, p_UserID, p_Author, p_Subject, p_Body, p_AuditingStatus, p_UserHostAddress, p_HighlightStyle,
        p_AttachmentFilename, p_PropertyNames, p_PropertyValues);
    SET p_PostID = LAST_INSERT_ID();
    UPDATE pribenix_ForumThreads SET ReplyCount = ReplyCount + 1, LastRepliedDate = NOW(3), MostRecentPostAuthor = p_Author,
        MostRecentPostAuthorID = p_UserID, MostRecentPostID = p_PostID
        WHERE ThreadID = p_ThreadID;
    UPDATE pribenix_ForumSections SET PostCount = PostCount + 1, TodayPostCount = TodayPostCount + 1, MostRecentPostAuthor = p_Author,
        MostRecentPostAuthorID = p_UserID, MostRecentPostDate = NOW(3), MostRecentPostID = p_PostID, MostRecentPostSubject = p_Subject,
        MostRecentThreadID = p_ThreadID
        WHERE SectionID = p_SectionID;
    INSERT INTO pribenix_ForumUserData (UserID, PostCount) VALUES (p_UserID, 1) ON DUPLICATE KEY UPDATE PostCount = PostCount + 1;
END
GO

CREATE PROCEDURE pribenix_ForumPost_Update(IN p_PostID INT, IN p_ParentID INT, IN p_ThreadID INT, IN p_SectionID INT, IN p_UserID INT, IN p_Author VARCHAR(256),
    IN p_Subject VARCHAR(256), IN p_Body LONGTEXT, IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64), IN p_HighlightStyle VARCHAR(256),
    IN p_AttachmentFilename VARCHAR(512), IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    UPDATE pribenix_ForumPosts SET Subject = p_Subject, Body = p_Body, AuditingStatus = p_AuditingStatus, HighlightStyle = p_HighlightStyle,
        AttachmentFilename = p_AttachmentFilename, PropertyNames = p_PropertyNames, PropertyValues = p_PropertyValues
        WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_ForumPost_Delete(IN p_PostID INT)
BEGIN
    DECLARE v_ThreadID INT DEFAULT 0;
    DECLARE v_SectionID INT DEFAULT 0;
    SELECT ThreadID, SectionID INTO v_ThreadID, v_SectionID FROM pribenix_ForumPosts WHERE PostID = p_PostID;
    DELETE FROM pribenix_ForumPosts WHERE PostID = p_PostID;
    UPDATE pribenix_ForumThreads SET ReplyCount = GREATEST(ReplyCount - 1, 0) WHERE ThreadID = v_ThreadID;
    UPDATE pribenix_ForumSections SET PostCount = GREATEST(PostCount - 1, 0) WHERE SectionID = v_SectionID;
END
GO

CREATE PROCEDURE pribenix_ForumPosts_UpdateAuditingStatus(IN p_PostIDs VARCHAR(4000), IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_ForumPosts SET AuditingStatus = p_AuditingStatus WHERE FIND_IN_SET(PostID, p_PostIDs) > 0;
    UPDATE pribenix_ForumThreads SET AuditingStatus = p_AuditingStatus WHERE FIND_IN_SET(PostID, p_PostIDs) > 0;
END
GO

CREATE PROCEDURE pribenix_ForumPost_Get(IN p_PostID INT)
BEGIN
    SELECT * FROM pribenix_ForumPosts WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_ForumPosts_GetIDsForManage(IN p_BodyKeyword VARCHAR(4000), IN p_GroupID INT, IN p_ThreadID INT, IN p_UserID INT,
    IN p_SectionIDs VARCHAR(4000), IN p_AuditingStatus INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT P.PostID FROM pribenix_ForumPosts P JOIN pribenix_ForumThreads T ON T.ThreadID = P.ThreadID
    WHERE (IFNULL(p_BodyKeyword, '') = '' OR P.Body LIKE CONCAT('%', p_BodyKeyword, '%'))
      AND (p_GroupID IS NULL OR T.GroupID = p_GroupID)
      AND (p_ThreadID IS NULL OR P.ThreadID = p_ThreadID)
      AND (IFNULL(p_SectionIDs, '') = '' AND (p_UserID IS NULL OR P.UserID = p_UserID)
           OR IFNULL(p_SectionIDs, '') <> '' AND (FIND_IN_SET(P.SectionID, p_SectionIDs) > 0 OR P.UserID = p_UserID))
      AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND P.AuditingStatus > p_AuditingStatus) OR (p_AuditingStatus % 10 <> 9 AND P.AuditingStatus = p_AuditingStatus))
    ORDER BY P.PostID DESC LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumPosts_GetIDsOfThread(IN p_ThreadID INT, IN p_UserID INT, IN p_IsDesc TINYINT(1), IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT PostID FROM pribenix_ForumPosts
    WHERE ThreadID = p_ThreadID AND (p_UserID IS NULL OR UserID = p_UserID)
    ORDER BY CASE WHEN p_IsDesc = 1 THEN -PostID ELSE PostID END LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumPosts_GetUserPostIDs(IN p_UserID INT, IN p_IsFriend TINYINT(1), IN p_PresentAreaID INT, IN p_AuditingStatus INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT P.PostID FROM pribenix_ForumPosts P JOIN pribenix_ForumThreads T ON T.ThreadID = P.ThreadID
        LEFT JOIN pribenix_ForumSectionGroups G ON G.GroupID = T.GroupID
    WHERE (IFNULL(p_IsFriend, 0) = 0 AND P.UserID = p_UserID
           OR p_IsFriend = 1 AND P.UserID IN (SELECT FriendUserID FROM pribenix_Friends WHERE UserID = p_UserID))
      AND (p_PresentAreaID IS NULL OR G.PresentAreaID = p_PresentAreaID)
      AND (IFNULL(p_AuditingStatus, 0) = 0 OR (p_AuditingStatus % 10 = 9 AND P.AuditingStatus > p_AuditingStatus) OR (p_AuditingStatus % 10 <> 9 AND P.AuditingStatus = p_AuditingStatus))
    ORDER BY P.PostID DESC LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumPosts_GetReplyUserIDs(IN p_ThreadID INT)
BEGIN
    SELECT UserID FROM pribenix_ForumPosts WHERE ThreadID = p_ThreadID AND ParentID > 0 GROUP BY UserID ORDER BY MIN(PostDate);
END
GO

CREATE PROCEDURE pribenix_ForumPosts_GetIDsOfGroup(IN p_GroupID INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT P.PostID FROM pribenix_ForumPosts P JOIN pribenix_ForumThreads T ON T.ThreadID = P.ThreadID
    WHERE T.GroupID = p_GroupID ORDER BY P.PostID DESC LIMIT v_Max;
END
GO

-- 用户的论坛数据
CREATE PROCEDURE pribenix_ForumUserData_ChangeExperiencePoints(IN p_UserID INT, IN p_ChangedPoints INT)
BEGIN
    INSERT INTO pribenix_ForumUserData (UserID, ExperiencePoints) VALUES (p_UserID, p_ChangedPoints)
        ON DUPLICATE KEY UPDATE ExperiencePoints = ExperiencePoints + p_ChangedPoints;
END
GO

CREATE PROCEDURE pribenix_ForumUserData_Update(IN p_UserID INT, IN p_Signature VARCHAR(2000))
BEGIN
    INSERT INTO pribenix_ForumUserData (UserID, Signature) VALUES (p_UserID, p_Signature) ON DUPLICATE KEY UPDATE Signature = p_Signature;
END
GO

CREATE PROCEDURE pribenix_ForumUserData_Get(IN p_UserID INT)
BEGIN
    SELECT * FROM pribenix_ForumUserData WHERE UserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_ForumUserDatas_GetSortBy(IN p_SortBy INT, IN p_MaxRecords INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_MaxRecords, 0) <= 0, 2147483647, p_MaxRecords);
    SELECT UserID FROM pribenix_ForumUserData
    ORDER BY CASE p_SortBy WHEN 1 THEN PostCount WHEN 2 THEN ExperiencePoints ELSE ThreadCount END DESC, UserID LIMIT v_Max;
END
GO

-- 评分、交易
CREATE PROCEDURE pribenix_ForumThreadRating_Create(IN p_ThreadID INT, IN p_UserID INT, IN p_Author VARCHAR(256), IN p_Rate INT)
BEGIN
    INSERT INTO pribenix_ForumThreadRatings (ThreadID, UserID, Author, Rate) VALUES (p_ThreadID, p_UserID, p_Author, p_Rate);
    UPDATE pribenix_ForumThreads SET RatingSum = RatingSum + p_Rate, TotalRatings = TotalRatings + 1 WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThreadRatings_Get(IN p_ThreadID INT, IN p_TopNumber INT)
BEGIN
    DECLARE v_Max BIGINT DEFAULT IF(IFNULL(p_TopNumber, 0) <= 0, 2147483647, p_TopNumber);
    SELECT * FROM pribenix_ForumThreadRatings WHERE ThreadID = p_ThreadID ORDER BY DateCreated DESC LIMIT v_Max;
END
GO

CREATE PROCEDURE pribenix_ForumThreadExchange_Create(IN p_ThreadID INT, IN p_UserID INT, IN p_UserName VARCHAR(256), IN p_Price INT)
BEGIN
    INSERT INTO pribenix_ForumThreadExchanges (ThreadID, UserID, UserName, Price) VALUES (p_ThreadID, p_UserID, p_UserName, p_Price);
END
GO

CREATE PROCEDURE pribenix_ForumThreadExchanges_Delete(IN p_ThreadID INT)
BEGIN
    DELETE FROM pribenix_ForumThreadExchanges WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_ForumThreadExchanges_Get(IN p_ThreadID INT)
BEGIN
    SELECT * FROM pribenix_ForumThreadExchanges WHERE ThreadID = p_ThreadID ORDER BY DateCreated DESC;
END
GO

-- 删除用户：删除其主题（连同回复）及贴子，或把它们转给另一用户
CREATE PROCEDURE pribenix_Forum_DeleteUser(IN p_UserID INT)
BEGIN
    DELETE P FROM pribenix_ForumPosts P JOIN pribenix_ForumThreads T ON T.ThreadID = P.ThreadID WHERE T.UserID = p_UserID;
    DELETE FROM pribenix_ForumThreads WHERE UserID = p_UserID;
    DELETE FROM pribenix_ForumPosts WHERE UserID = p_UserID;
    DELETE FROM pribenix_ForumUserData WHERE UserID = p_UserID;
    DELETE FROM pribenix_ForumModerators WHERE UserID = p_UserID;
    UPDATE pribenix_ForumThreads T SET ReplyCount = (SELECT COUNT(*) - 1 FROM pribenix_ForumPosts P WHERE P.ThreadID = T.ThreadID);
END
GO

CREATE PROCEDURE pribenix_Forum_DeleteUserAndReassignContent(IN p_UserID INT, IN p_ReassignUserName VARCHAR(256))
BEGIN
    DECLARE v_ReassignUserID INT DEFAULT 0;
    SELECT UserID INTO v_ReassignUserID FROM pribenix_Users WHERE UserName = p_ReassignUserName;
    UPDATE pribenix_ForumThreads SET UserID = v_ReassignUserID, Author = p_ReassignUserName WHERE UserID = p_UserID;
    UPDATE pribenix_ForumPosts SET UserID = v_ReassignUserID, Author = p_ReassignUserName WHERE UserID = p_UserID;
    DELETE FROM pribenix_ForumUserData WHERE UserID = p_UserID;
    DELETE FROM pribenix_ForumModerators WHERE UserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_Forum_GetManageableCounts()
BEGIN
    SELECT 0, CAST(COUNT(*) AS SIGNED) FROM pribenix_ForumThreads WHERE AuditingStatus = 20
    UNION ALL
    SELECT 1, CAST(COUNT(*) AS SIGNED) FROM pribenix_ForumPosts WHERE AuditingStatus = 20 AND ParentID > 0;
END
GO

-- 附件
CREATE PROCEDURE pribenix_ForumAttachment_Create(OUT p_AttachmentID INT, IN p_PostID INT, IN p_SectionID INT, IN p_UserID INT, IN p_FileName VARCHAR(512),
    IN p_FriendlyFileName VARCHAR(512), IN p_ContentType VARCHAR(64), IN p_ContentSize INT, IN p_Height INT, IN p_Width INT, IN p_IsRemote TINYINT(1),
    IN p_IsHidden TINYINT(1), IN p_Price INT)
BEGIN
    INSERT INTO pribenix_ForumAttachments (PostID, SectionID, UserID, FileName, FriendlyFileName, ContentType, ContentSize, Height, Width, IsRemote, IsHidden, Price)
        VALUES (p_PostID, p_SectionID, p_UserID, p_FileName, p_FriendlyFileName, p_ContentType, p_ContentSize, p_Height, p_Width, p_IsRemote, p_IsHidden, p_Price);
    SET p_AttachmentID = LAST_INSERT_ID();
END
GO

CREATE PROCEDURE pribenix_ForumAttachment_Delete(IN p_AttachmentID INT)
BEGIN
    DELETE FROM pribenix_ForumAttachments WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachments_DeleteByPostID(IN p_PostID INT)
BEGIN
    DELETE FROM pribenix_ForumAttachments WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachments_DeleteBySectionID(IN p_SectionID INT)
BEGIN
    SELECT DISTINCT PostID FROM pribenix_ForumAttachments WHERE SectionID = p_SectionID;
    DELETE FROM pribenix_ForumAttachments WHERE SectionID = p_SectionID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachment_Get(IN p_AttachmentID INT)
BEGIN
    SELECT * FROM pribenix_ForumAttachments WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachments_GetByPostID(IN p_PostID INT)
BEGIN
    SELECT * FROM pribenix_ForumAttachments WHERE PostID = p_PostID ORDER BY AttachmentID;
END
GO

CREATE PROCEDURE pribenix_ForumTemporaryAttachmentIDs_GetByUserID(IN p_UserID INT, IN p_SectionID INT)
BEGIN
    SELECT AttachmentID FROM pribenix_ForumAttachments
        WHERE PostID = 0 AND UserID = p_UserID AND (p_SectionID IS NULL OR SectionID = p_SectionID) ORDER BY AttachmentID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachment_UpdatePostID(IN p_AttachmentID INT, IN p_PostID INT)
BEGIN
    UPDATE pribenix_ForumAttachments SET PostID = p_PostID WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachment_IncreaseDownloadCount(IN p_AttachmentID INT, IN p_Count INT)
BEGIN
    UPDATE pribenix_ForumAttachments SET DownloadCount = DownloadCount + p_Count WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachmentPayRecord_Get(IN p_AttachmentID INT, IN p_UserID INT)
BEGIN
    SELECT AttachmentID FROM pribenix_ForumAttachmentPayRecords WHERE AttachmentID = p_AttachmentID AND UserID = p_UserID;
END
GO

CREATE PROCEDURE pribenix_ForumAttachmentDownloads_CountOfIP(IN p_AttachmentID INT, IN p_UserHostAddress VARCHAR(64), IN p_Seconds INT)
BEGIN
    SELECT CAST(COUNT(*) AS SIGNED) FROM pribenix_ForumAttachmentDownloads
        WHERE AttachmentID = p_AttachmentID AND UserHostAddress = p_UserHostAddress AND DownloadDate >= DATE_SUB(NOW(3), INTERVAL p_Seconds SECOND);
END
GO

CREATE PROCEDURE pribenix_ForumAttachmentDownload_Create(IN p_AttachmentID INT, IN p_UserID INT, IN p_UserHostAddress VARCHAR(64))
BEGIN
    INSERT INTO pribenix_ForumAttachmentDownloads (AttachmentID, UserID, UserHostAddress) VALUES (p_AttachmentID, p_UserID, p_UserHostAddress);
END
GO

-- ===== News =====
-- 新闻（没有写入新闻、栏目的界面：由数据库中录入）
CREATE TABLE pribenix_NewsSections (
    SectionID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ParentID INT NOT NULL DEFAULT 0,
    SectionName VARCHAR(256) NOT NULL DEFAULT ''
)
GO

CREATE TABLE pribenix_NewsTags (
    TagID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    TagName VARCHAR(64) NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    ItemCount INT NOT NULL DEFAULT 0,
    LastModified DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UNIQUE KEY IX_pribenix_NewsTags_TagName (TagName)
)
GO

CREATE TABLE pribenix_ItemsInNewsTags (
    ItemID INT NOT NULL,
    TagID INT NOT NULL,
    PRIMARY KEY (ItemID, TagID)
)
GO

CREATE TABLE pribenix_NewsAttachments (
    AttachmentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL DEFAULT 0,
    SectionID INT NOT NULL DEFAULT 0,
    UserID INT NOT NULL,
    FileName VARCHAR(512) NOT NULL DEFAULT '',
    FriendlyFileName VARCHAR(512) NOT NULL DEFAULT '',
    ContentType VARCHAR(64) NOT NULL DEFAULT '',
    ContentSize INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    IsRemote TINYINT(1) NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_NewsAttachments_ThreadID (ThreadID)
)
GO

CREATE PROCEDURE pribenix_NewsSections_GetAllChilds(IN p_SectionID INT)
BEGIN
    WITH RECURSIVE Childs AS (
        SELECT SectionID FROM pribenix_NewsSections WHERE ParentID = p_SectionID
        UNION ALL
        SELECT S.SectionID FROM pribenix_NewsSections S JOIN Childs C ON S.ParentID = C.SectionID
    )
    SELECT SectionID FROM Childs;
END
GO

-- 新闻标签：@Action 0 创建（TagID 输出）、1 更新、2 删除
CREATE PROCEDURE pribenix_NewsTag_CreateUpdateDelete(IN p_Action INT, INOUT p_TagID INT, IN p_TagName VARCHAR(64), IN p_UserID INT, IN p_Author VARCHAR(64))
BEGIN
    IF p_Action = 0 THEN
        INSERT INTO pribenix_NewsTags (TagName, UserID, Author) VALUES (p_TagName, IFNULL(p_UserID, 0), IFNULL(p_Author, ''));
        SET p_TagID = LAST_INSERT_ID();
    ELSEIF p_Action = 1 THEN
        UPDATE pribenix_NewsTags SET TagName = p_TagName, LastModified = NOW(3) WHERE TagID = p_TagID;
    ELSE
        DELETE FROM pribenix_ItemsInNewsTags WHERE TagID = p_TagID;
        DELETE FROM pribenix_NewsTags WHERE TagID = p_TagID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_NewsTag_GetByTagID(IN p_TagID INT)
BEGIN
    SELECT * FROM pribenix_NewsTags WHERE TagID = p_TagID;
END
GO

CREATE PROCEDURE pribenix_NewsTag_GetByTagName(IN p_TagName VARCHAR(64))
BEGIN
    SELECT * FROM pribenix_NewsTags WHERE TagName = p_TagName;
END
GO

CREATE PROCEDURE pribenix_NewsTags_GetByItemID(IN p_ItemID INT)
BEGIN
    SELECT T.* FROM pribenix_NewsTags T JOIN pribenix_ItemsInNewsTags I ON I.TagID = T.TagID WHERE I.ItemID = p_ItemID ORDER BY T.TagName;
END
GO

-- 分页：p_SqlPopulate 取排好序的 TagID（至多 Top n 个），返回第 p_PageIndex 页（从0开始）的标签；再按 p_sqlCount 返回总数
CREATE PROCEDURE pribenix_NewsTags_Get(IN p_SqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1), IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    DROP TEMPORARY TABLE IF EXISTS tmp_NewsTagIDs;
    CREATE TEMPORARY TABLE tmp_NewsTagIDs (RowNo INT NOT NULL AUTO_INCREMENT PRIMARY KEY, TagID INT NOT NULL);
    SET @pribenix_news_sql = CONCAT('INSERT INTO tmp_NewsTagIDs (TagID) ', tsql_to_maria(p_SqlPopulate));
    PREPARE pribenix_news_stmt FROM @pribenix_news_sql;
    EXECUTE pribenix_news_stmt;
    DEALLOCATE PREPARE pribenix_news_stmt;
    SELECT T.* FROM tmp_NewsTagIDs I JOIN pribenix_NewsTags T ON T.TagID = I.TagID
        WHERE I.RowNo > IFNULL(p_PageIndex, 0) * p_PageSize AND I.RowNo <= (IFNULL(p_PageIndex, 0) + 1) * p_PageSize
        ORDER BY I.RowNo;
    IF IFNULL(p_returnRecordCount, 0) = 1 THEN
        SET @pribenix_news_sql = tsql_to_maria(p_sqlCount);
        PREPARE pribenix_news_stmt FROM @pribenix_news_sql;
        EXECUTE pribenix_news_stmt;
        DEALLOCATE PREPARE pribenix_news_stmt;
    END IF;
    DROP TEMPORARY TABLE IF EXISTS tmp_NewsTagIDs;
END
GO

CREATE PROCEDURE pribenix_ItemsInNewsTags_Delete(IN p_ItemID INT)
BEGIN
    UPDATE pribenix_NewsTags SET ItemCount = GREATEST(ItemCount - 1, 0)
        WHERE TagID IN (SELECT TagID FROM pribenix_ItemsInNewsTags WHERE ItemID = p_ItemID);
    DELETE FROM pribenix_ItemsInNewsTags WHERE ItemID = p_ItemID;
END
GO

CREATE PROCEDURE pribenix_ItemsInNewsTags_Update(IN p_ItemID INT, IN p_TagID INT)
BEGIN
    INSERT IGNORE INTO pribenix_ItemsInNewsTags (ItemID, TagID) VALUES (p_ItemID, p_TagID);
    UPDATE pribenix_NewsTags SET ItemCount = (SELECT COUNT(*) FROM pribenix_ItemsInNewsTags WHERE TagID = p_TagID), LastModified = NOW(3)
        WHERE TagID = p_TagID;
END
GO

-- 新闻附件（ThreadID 为0的是临时附件）
CREATE PROCEDURE pribenix_NewsAttachment_Create(OUT p_AttachmentID INT, IN p_ThreadID INT, IN p_SectionID INT, IN p_UserID INT, IN p_FileName VARCHAR(512),
    IN p_FriendlyFileName VARCHAR(512), IN p_ContentType VARCHAR(64), IN p_ContentSize INT, IN p_Height INT, IN p_Width INT, IN p_IsRemote TINYINT(1))
BEGIN
    INSERT INTO pribenix_NewsAttachments (ThreadID, SectionID, UserID, FileName, FriendlyFileName, ContentType, ContentSize, Height, Width, IsRemote)
        VALUES (p_ThreadID, p_SectionID, p_UserID, IFNULL(p_FileName, ''), IFNULL(p_FriendlyFileName, ''), IFNULL(p_ContentType, ''), p_ContentSize, p_Height, p_Width, p_IsRemote);
    SET p_AttachmentID = LAST_INSERT_ID();
END
GO

CREATE PROCEDURE pribenix_NewsAttachment_Delete(IN p_AttachmentID INT)
BEGIN
    DELETE FROM pribenix_NewsAttachments WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_NewsAttachments_DeleteByThreadID(IN p_ThreadID INT)
BEGIN
    DELETE FROM pribenix_NewsAttachments WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_NewsAttachments_DeleteBySectionID(IN p_SectionID INT)
BEGIN
    SELECT DISTINCT ThreadID FROM pribenix_NewsAttachments WHERE SectionID = p_SectionID;
    DELETE FROM pribenix_NewsAttachments WHERE SectionID = p_SectionID;
END
GO

CREATE PROCEDURE pribenix_NewsAttachment_Get(IN p_AttachmentID INT)
BEGIN
    SELECT * FROM pribenix_NewsAttachments WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_NewsAttachments_GetByThreadID(IN p_ThreadID INT)
BEGIN
    SELECT AttachmentID FROM pribenix_NewsAttachments WHERE ThreadID = p_ThreadID ORDER BY AttachmentID;
END
GO

CREATE PROCEDURE pribenix_NewsTemporaryAttachmentIDs_GetByUserID(IN p_UserID INT, IN p_OwnerID INT)
BEGIN
    SELECT AttachmentID FROM pribenix_NewsAttachments
        WHERE ThreadID = 0 AND UserID = p_UserID AND (p_OwnerID IS NULL OR SectionID = p_OwnerID) ORDER BY AttachmentID;
END
GO

CREATE PROCEDURE pribenix_NewsAttachment_UpdateAssociateID(IN p_AttachmentID INT, IN p_AssociateID INT)
BEGIN
    UPDATE pribenix_NewsAttachments SET ThreadID = p_AssociateID WHERE AttachmentID = p_AttachmentID;
END
GO
-- ===== MiniBlog =====
-- 迷你博客(MiniBlog, ApplicationID 120): 迷你博客、评论; 用户的迷你博客统计由两表算出
CREATE TABLE pribenix_MiniBlogSections (
    OwnerUserID INT NOT NULL PRIMARY KEY,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

CREATE TABLE pribenix_MiniBlogThreads (
    ThreadID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerUserID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Body VARCHAR(4000) NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    PostMode INT NOT NULL DEFAULT 0,
    PostSource VARCHAR(64) NOT NULL DEFAULT '',
    ReplyCount INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_MiniBlogThreads_Owner (OwnerUserID)
)
GO

CREATE TABLE pribenix_MiniBlogComments (
    CommentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL,
    OwnerUserID INT NOT NULL,
    UserID INT NOT NULL,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Body VARCHAR(1024) NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    PostMode INT NOT NULL DEFAULT 0,
    PostSource VARCHAR(64) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_MiniBlogComments_Thread (ThreadID)
)
GO

CREATE PROCEDURE pribenix_MiniBlogThread_Create(OUT p_ThreadID INT, IN p_OwnerUserID INT, IN p_UserID INT, IN p_Author VARCHAR(64), IN p_Body VARCHAR(4000),
    IN p_AuditingStatus INT, IN p_PostMode INT, IN p_PostSource VARCHAR(64))
BEGIN
    INSERT IGNORE INTO pribenix_MiniBlogSections (OwnerUserID) VALUES (p_OwnerUserID);
    INSERT INTO pribenix_MiniBlogThreads (OwnerUserID, UserID, Author, Body, AuditingStatus, PostMode, PostSource)
        VALUES (p_OwnerUserID, p_UserID, IFNULL(p_Author, ''), IFNULL(p_Body, ''), IFNULL(p_AuditingStatus, 40), IFNULL(p_PostMode, 0), IFNULL(p_PostSource, ''));
    SET p_ThreadID = LAST_INSERT_ID();
END
GO

CREATE PROCEDURE pribenix_MiniBlogThread_Delete(IN p_ThreadID INT)
BEGIN
    DELETE FROM pribenix_MiniBlogComments WHERE ThreadID = p_ThreadID;
    DELETE FROM pribenix_MiniBlogThreads WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_MiniBlogThread_UpdateAuditingStatus(IN p_ThreadID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_MiniBlogThreads SET AuditingStatus = p_AuditingStatus WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_MiniBlogThread_Get(IN p_ThreadID INT)
BEGIN
    SELECT * FROM pribenix_MiniBlogThreads WHERE ThreadID = p_ThreadID;
END
GO

-- 一页迷你博客(新的在前)及总数: 某用户的(p_OwnerUserID > 0)、某用户的好友的(p_UserIDForSearchFriend > 0); 审核状态等于或大于给定值
CREATE PROCEDURE pribenix_MiniBlogThreads_Get(IN p_OwnerUserID INT, IN p_UserIDForSearchFriend INT, IN p_AuditingStatus INT, IN p_AuditingStatusAbove INT,
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT GREATEST(IFNULL(p_PageIndex, 0), 0) * p_PageSize;
    SELECT T.* FROM pribenix_MiniBlogThreads T
        WHERE (IFNULL(p_OwnerUserID, -1) <= 0 OR T.OwnerUserID = p_OwnerUserID)
          AND (IFNULL(p_UserIDForSearchFriend, -1) <= 0 OR T.OwnerUserID IN (SELECT FriendUserID FROM pribenix_Friends WHERE UserID = p_UserIDForSearchFriend))
          AND (p_AuditingStatus IS NULL OR T.AuditingStatus = p_AuditingStatus) AND (p_AuditingStatusAbove IS NULL OR T.AuditingStatus > p_AuditingStatusAbove)
        ORDER BY T.ThreadID DESC LIMIT v_Offset, p_PageSize;
    SELECT CAST(COUNT(*) AS INT) FROM pribenix_MiniBlogThreads T
        WHERE (IFNULL(p_OwnerUserID, -1) <= 0 OR T.OwnerUserID = p_OwnerUserID)
          AND (IFNULL(p_UserIDForSearchFriend, -1) <= 0 OR T.OwnerUserID IN (SELECT FriendUserID FROM pribenix_Friends WHERE UserID = p_UserIDForSearchFriend))
          AND (p_AuditingStatus IS NULL OR T.AuditingStatus = p_AuditingStatus) AND (p_AuditingStatusAbove IS NULL OR T.AuditingStatus > p_AuditingStatusAbove);
END
GO

CREATE PROCEDURE pribenix_MiniBlogComment_Create(OUT p_CommentID INT, IN p_ThreadID INT, IN p_OwnerUserID INT, IN p_UserID INT, IN p_Author VARCHAR(64),
    IN p_Body VARCHAR(1024), IN p_AuditingStatus INT, IN p_PostMode INT, IN p_PostSource VARCHAR(64))
BEGIN
    INSERT INTO pribenix_MiniBlogComments (ThreadID, OwnerUserID, UserID, Author, Body, AuditingStatus, PostMode, PostSource)
        VALUES (p_ThreadID, p_OwnerUserID, p_UserID, IFNULL(p_Author, ''), IFNULL(p_Body, ''), IFNULL(p_AuditingStatus, 40), IFNULL(p_PostMode, 0), IFNULL(p_PostSource, ''));
    SET p_CommentID = LAST_INSERT_ID();
    UPDATE pribenix_MiniBlogThreads SET ReplyCount = (SELECT COUNT(*) FROM pribenix_MiniBlogComments WHERE ThreadID = p_ThreadID) WHERE ThreadID = p_ThreadID;
END
GO

CREATE PROCEDURE pribenix_MiniBlogComment_Delete(IN p_CommentID INT)
BEGIN
    DECLARE v_ThreadID INT;
    SELECT ThreadID INTO v_ThreadID FROM pribenix_MiniBlogComments WHERE CommentID = p_CommentID;
    DELETE FROM pribenix_MiniBlogComments WHERE CommentID = p_CommentID;
    UPDATE pribenix_MiniBlogThreads SET ReplyCount = (SELECT COUNT(*) FROM pribenix_MiniBlogComments WHERE ThreadID = v_ThreadID) WHERE ThreadID = v_ThreadID;
END
GO

CREATE PROCEDURE pribenix_MiniBlogComment_UpdateAuditingStatus(IN p_CommentID INT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_MiniBlogComments SET AuditingStatus = p_AuditingStatus WHERE CommentID = p_CommentID;
END
GO

CREATE PROCEDURE pribenix_MiniBlogComment_Get(IN p_CommentID INT)
BEGIN
    SELECT * FROM pribenix_MiniBlogComments WHERE CommentID = p_CommentID;
END
GO

-- 一页评论(先发的在前)及总数, 按迷你博客、其所有者、评论人筛选
CREATE PROCEDURE pribenix_MiniBlogComments_Get(IN p_ThreadID INT, IN p_OwnerUserID INT, IN p_UserID INT, IN p_AuditingStatus INT, IN p_AuditingStatusAbove INT,
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT GREATEST(IFNULL(p_PageIndex, 0), 0) * p_PageSize;
    SELECT C.* FROM pribenix_MiniBlogComments C
        WHERE (IFNULL(p_ThreadID, -1) <= 0 OR C.ThreadID = p_ThreadID) AND (IFNULL(p_OwnerUserID, -1) <= 0 OR C.OwnerUserID = p_OwnerUserID)
          AND (IFNULL(p_UserID, -1) <= 0 OR C.UserID = p_UserID)
          AND (p_AuditingStatus IS NULL OR C.AuditingStatus = p_AuditingStatus) AND (p_AuditingStatusAbove IS NULL OR C.AuditingStatus > p_AuditingStatusAbove)
        ORDER BY C.CommentID LIMIT v_Offset, p_PageSize;
    SELECT CAST(COUNT(*) AS INT) FROM pribenix_MiniBlogComments C
        WHERE (IFNULL(p_ThreadID, -1) <= 0 OR C.ThreadID = p_ThreadID) AND (IFNULL(p_OwnerUserID, -1) <= 0 OR C.OwnerUserID = p_OwnerUserID)
          AND (IFNULL(p_UserID, -1) <= 0 OR C.UserID = p_UserID)
          AND (p_AuditingStatus IS NULL OR C.AuditingStatus = p_AuditingStatus) AND (p_AuditingStatusAbove IS NULL OR C.AuditingStatus > p_AuditingStatusAbove);
END
GO

-- 用户的迷你博客: 日志数、评论数、最新一条; p_AutoCreate 时没有就创建
CREATE PROCEDURE pribenix_MiniBlogSection_Get(IN p_OwnerUserID INT, IN p_AutoCreate TINYINT(1))
BEGIN
    IF p_AutoCreate = 1 THEN
        INSERT IGNORE INTO pribenix_MiniBlogSections (OwnerUserID) VALUES (p_OwnerUserID);
    END IF;
    SELECT S.OwnerUserID, S.IsActive,
        (SELECT CAST(COUNT(*) AS INT) FROM pribenix_MiniBlogThreads WHERE OwnerUserID = S.OwnerUserID) AS ThreadCount,
        (SELECT CAST(COUNT(*) AS INT) FROM pribenix_MiniBlogComments WHERE OwnerUserID = S.OwnerUserID) AS CommentCount,
        IFNULL((SELECT MAX(ThreadID) FROM pribenix_MiniBlogThreads WHERE OwnerUserID = S.OwnerUserID), 0) AS MostRecentThreadID,
        IFNULL((SELECT Body FROM pribenix_MiniBlogThreads WHERE OwnerUserID = S.OwnerUserID ORDER BY ThreadID DESC LIMIT 1), '') AS MostRecentThreadBody,
        (SELECT MAX(DateCreated) FROM pribenix_MiniBlogThreads WHERE OwnerUserID = S.OwnerUserID) AS MostRecentThreadDate
        FROM pribenix_MiniBlogSections S WHERE S.OwnerUserID = p_OwnerUserID;
END
GO

CREATE PROCEDURE pribenix_MiniBlog_DeleteUser(IN p_UserID INT)
BEGIN
    DELETE FROM pribenix_MiniBlogComments WHERE UserID = p_UserID OR OwnerUserID = p_UserID;
    DELETE FROM pribenix_MiniBlogThreads WHERE OwnerUserID = p_UserID OR UserID = p_UserID;
    UPDATE pribenix_MiniBlogThreads T SET ReplyCount = (SELECT COUNT(*) FROM pribenix_MiniBlogComments C WHERE C.ThreadID = T.ThreadID);
    DELETE FROM pribenix_MiniBlogSections WHERE OwnerUserID = p_UserID;
END
GO

-- ===== Event and File =====
-- 审核状态的显示条件（AuditingStatusesForDisplay）：NULL/0/3 全部，10/20/30/40 等于该状态，1 未通过或待审核，
-- 2 已回收，11 待审核及需再审核，19 通过或待审核，29 通过或需再审核
CREATE FUNCTION pribenix_AuditingStatusMatches(p_Status INT, p_Display INT) RETURNS TINYINT(1) DETERMINISTIC
BEGIN
    RETURN CASE
        WHEN p_Display IS NULL OR p_Display IN (0, 3) THEN 1
        WHEN p_Display IN (10, 20, 30, 40) THEN p_Status = p_Display
        WHEN p_Display = 1 THEN p_Status IN (10, 20)
        WHEN p_Display = 2 THEN p_Status = 10
        WHEN p_Display = 11 THEN p_Status IN (20, 30)
        WHEN p_Display = 19 THEN p_Status >= 20
        WHEN p_Display = 29 THEN p_Status >= 30
        ELSE 1 END;
END
GO

-- 文件(File, ApplicationID 115): 用户的文件空间与文件
CREATE TABLE pribenix_FileSections (
    OwnerUserID INT NOT NULL PRIMARY KEY,
    SectionName VARCHAR(256) NOT NULL DEFAULT '',
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    EnableSearch TINYINT(1) NOT NULL DEFAULT 1,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3)
)
GO

CREATE TABLE pribenix_FileThreads (
    ThreadID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    OwnerUserID INT NOT NULL,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL DEFAULT '',
    Tags VARCHAR(1024) NOT NULL DEFAULT '',
    UserCategoryID INT NOT NULL DEFAULT 0,
    SiteCategoryID INT NOT NULL DEFAULT 0,
    PrivacyStatus INT NOT NULL DEFAULT 30,
    AuditingStatus INT NOT NULL DEFAULT 40,
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastRepliedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    ContentSize BIGINT NOT NULL DEFAULT 0,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    HitTimes INT NOT NULL DEFAULT 0,
    CommentCount INT NOT NULL DEFAULT 0,
    DownloadCount INT NOT NULL DEFAULT 0,
    KEY IX_pribenix_FileThreads_OwnerUserID (OwnerUserID)
)
GO

CREATE TABLE pribenix_ClubCommendFileThreads (
    CommendID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ClubID INT NOT NULL,
    ThreadID INT NOT NULL,
    Commender VARCHAR(256) NOT NULL DEFAULT '',
    CommenderUserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    AuthorUserID INT NOT NULL DEFAULT 0,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    ClubApplicationCommendStatus INT NOT NULL DEFAULT 0,
    AuditingStatus INT NOT NULL DEFAULT 40,
    CommendedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_ClubCommendFileThreads_ClubID (ClubID)
)
GO

CREATE PROCEDURE pribenix_FileSection_Create(IN p_OwnerUserID INT, IN p_SectionName VARCHAR(256), IN p_IsActive TINYINT(1), IN p_EnableSearch TINYINT(1))
BEGIN
    INSERT IGNORE INTO pribenix_FileSections (OwnerUserID, SectionName, IsActive, EnableSearch)
        VALUES (p_OwnerUserID, IFNULL(p_SectionName, ''), IFNULL(p_IsActive, 1), IFNULL(p_EnableSearch, 1));
END
GO

CREATE PROCEDURE pribenix_FileThread_Get(IN p_ThreadID INT)
BEGIN
    SELECT * FROM pribenix_FileThreads WHERE ThreadID = p_ThreadID;
END
GO

-- SortBy: 1 置顶及上传日期, 2 评论数, 3 点击数, 4 上传日期, 5 下载数；SortOrder: 0 升序, 1 降序
CREATE PROCEDURE pribenix_FileThreads_Get(IN p_OwnerUserID INT, IN p_OnlyPublic TINYINT(1), IN p_AuditingStatusForDisplay INT,
    IN p_SortBy INT, IN p_SortOrder INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT * FROM pribenix_FileThreads
        WHERE (IFNULL(p_OwnerUserID, -1) <= 0 OR OwnerUserID = p_OwnerUserID)
            AND (IFNULL(p_OnlyPublic, 0) = 0 OR PrivacyStatus = 30)
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
        ORDER BY
            CASE WHEN p_SortOrder = 1 THEN CASE p_SortBy WHEN 2 THEN CommentCount WHEN 3 THEN HitTimes WHEN 5 THEN DownloadCount ELSE 0 END END DESC,
            CASE WHEN p_SortOrder = 0 THEN CASE p_SortBy WHEN 2 THEN CommentCount WHEN 3 THEN HitTimes WHEN 5 THEN DownloadCount ELSE 0 END END ASC,
            CASE WHEN p_SortOrder = 1 THEN ThreadID END DESC,
            CASE WHEN p_SortOrder = 0 THEN ThreadID END ASC
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_FileThreads
        WHERE (IFNULL(p_OwnerUserID, -1) <= 0 OR OwnerUserID = p_OwnerUserID)
            AND (IFNULL(p_OnlyPublic, 0) = 0 OR PrivacyStatus = 30)
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay);
END
GO

CREATE PROCEDURE pribenix_FileThreads_GetForAdmin(IN p_AuditingStatusForDisplay INT, IN p_UserID INT, IN p_Keywords VARCHAR(256),
    IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT * FROM pribenix_FileThreads
        WHERE pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
            AND (IFNULL(p_UserID, -1) <= 0 OR OwnerUserID = p_UserID)
            AND (IFNULL(p_Keywords, '') = '' OR Subject LIKE CONCAT('%', p_Keywords, '%'))
        ORDER BY ThreadID DESC
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_FileThreads
        WHERE pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
            AND (IFNULL(p_UserID, -1) <= 0 OR OwnerUserID = p_UserID)
            AND (IFNULL(p_Keywords, '') = '' OR Subject LIKE CONCAT('%', p_Keywords, '%'));
END
GO

-- 站点的应用: 内容统计(目前统计活动 116、文件 115)与为用户安装应用
CREATE PROCEDURE pribenix_Application_Get(IN p_ApplicationID INT)
BEGIN
    IF p_ApplicationID = 116 THEN
        SELECT COUNT(*) AS TotalCount, IFNULL(SUM(DateCreated > NOW() - INTERVAL 1 DAY), 0) AS CountInPast24Hours FROM pribenix_EventThreads;
    ELSEIF p_ApplicationID = 115 THEN
        SELECT COUNT(*) AS TotalCount, IFNULL(SUM(PostDate > NOW() - INTERVAL 1 DAY), 0) AS CountInPast24Hours FROM pribenix_FileThreads;
    ELSE
        SELECT 0 AS TotalCount, 0 AS CountInPast24Hours;
    END IF;
END
GO

CREATE PROCEDURE pribenix_Application_Install(IN p_PresentAreaID INT, IN p_OwnerID INT, IN p_ApplicationID INT)
BEGIN
    INSERT IGNORE INTO pribenix_UserApplicationSettings (UserID, ApplicationID, DisplayInUserDomain) VALUES (p_OwnerID, p_ApplicationID, 1);
END
GO

-- 活动(Event, ApplicationID 116): 活动、成员、照片、照片评论、留言（由数据库输入）
CREATE TABLE pribenix_EventThreads (
    EventID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EventName VARCHAR(256) NOT NULL DEFAULT '',
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    ClubID INT NOT NULL DEFAULT 0,
    SiteCategoryID INT NOT NULL DEFAULT 0,
    AreaCode VARCHAR(32) NOT NULL DEFAULT '',
    IsPublic TINYINT(1) NOT NULL DEFAULT 1,
    IsOnlyAllowClubMemberSignUp TINYINT(1) NOT NULL DEFAULT 0,
    IsAllowAnonymousUserSignUp TINYINT(1) NOT NULL DEFAULT 0,
    AllowMemberInviteFriend TINYINT(1) NOT NULL DEFAULT 1,
    AllowMemberUploadPhoto TINYINT(1) NOT NULL DEFAULT 1,
    EventStatus INT NOT NULL DEFAULT 1,
    LimitCount INT NOT NULL DEFAULT 0,
    SurplusCount INT NOT NULL DEFAULT 0,
    StartTime DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    EndTime DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    SignEndTime DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    Location VARCHAR(256) NOT NULL DEFAULT '',
    PayDescription VARCHAR(512) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    MemberCount INT NOT NULL DEFAULT 0,
    FavoriteCount INT NOT NULL DEFAULT 0,
    FeaturedPhotoID INT NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    LastModified DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_EventThreads_ClubID (ClubID)
)
GO

CREATE TABLE pribenix_EventMembers (
    MemberID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EventID INT NOT NULL,
    UserID INT NOT NULL,
    IsApproved TINYINT(1) NOT NULL DEFAULT 1,
    IsManager TINYINT(1) NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    UNIQUE KEY IX_pribenix_EventMembers_EventUser (EventID, UserID)
)
GO

CREATE TABLE pribenix_EventPhotos (
    AttachmentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EventID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    FriendlyFileName VARCHAR(512) NOT NULL DEFAULT '',
    FileName VARCHAR(512) NOT NULL DEFAULT '',
    ContentType VARCHAR(64) NOT NULL DEFAULT '',
    ContentSize BIGINT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    Description VARCHAR(2000) NOT NULL DEFAULT '',
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_EventPhotos_EventID (EventID)
)
GO

CREATE TABLE pribenix_EventPhotoComments (
    CommentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    AttachmentID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_EventPhotoComments_AttachmentID (AttachmentID)
)
GO

CREATE TABLE pribenix_EventPosts (
    PostID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    EventID INT NOT NULL,
    UserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(64) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL DEFAULT '',
    AuditingStatus INT NOT NULL DEFAULT 40,
    UserHostAddress VARCHAR(64) NOT NULL DEFAULT '',
    PostDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_EventPosts_EventID (EventID)
)
GO

CREATE PROCEDURE pribenix_EventThread_Get(IN p_EventID INT)
BEGIN
    SELECT * FROM pribenix_EventThreads WHERE EventID = p_EventID;
END
GO

-- 后台查询活动: 名称关键字、站点类别、地区、发起人、状态、审核状态；SortBy 0 发布时间, 1 编辑时间, 2 开始时间, 3 参加人数
CREATE PROCEDURE pribenix_EventThreads_GetForSearch(IN p_Keyword VARCHAR(256), IN p_SiteCategoryID INT, IN p_AreaCode VARCHAR(32),
    IN p_UserID INT, IN p_Status INT, IN p_IsPublic TINYINT(1), IN p_AuditingStatusForDisplay INT, IN p_SortBy INT, IN p_SortOrder INT,
    IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT EventID FROM pribenix_EventThreads
        WHERE (IFNULL(p_Keyword, '') = '' OR EventName LIKE CONCAT('%', p_Keyword, '%'))
            AND (IFNULL(p_SiteCategoryID, -1) <= 0 OR SiteCategoryID = p_SiteCategoryID)
            AND (IFNULL(p_AreaCode, '') = '' OR AreaCode LIKE CONCAT(p_AreaCode, '%'))
            AND (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID)
            AND (IFNULL(p_Status, -1) <= 0 OR EventStatus = p_Status)
            AND (p_IsPublic IS NULL OR IsPublic = p_IsPublic)
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
        ORDER BY
            CASE WHEN p_SortOrder = 1 THEN CASE p_SortBy WHEN 1 THEN LastModified WHEN 2 THEN StartTime ELSE DateCreated END END DESC,
            CASE WHEN p_SortOrder = 0 THEN CASE p_SortBy WHEN 1 THEN LastModified WHEN 2 THEN StartTime ELSE DateCreated END END ASC,
            CASE WHEN p_SortBy = 3 AND p_SortOrder = 1 THEN MemberCount END DESC,
            CASE WHEN p_SortBy = 3 AND p_SortOrder = 0 THEN MemberCount END ASC,
            EventID DESC
        LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_EventThreads
        WHERE (IFNULL(p_Keyword, '') = '' OR EventName LIKE CONCAT('%', p_Keyword, '%'))
            AND (IFNULL(p_SiteCategoryID, -1) <= 0 OR SiteCategoryID = p_SiteCategoryID)
            AND (IFNULL(p_AreaCode, '') = '' OR AreaCode LIKE CONCAT(p_AreaCode, '%'))
            AND (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID)
            AND (IFNULL(p_Status, -1) <= 0 OR EventStatus = p_Status)
            AND (p_IsPublic IS NULL OR IsPublic = p_IsPublic)
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay);
END
GO

CREATE PROCEDURE pribenix_EventThreads_GetForClub(IN p_ClubID INT, IN p_AuditingStatusForDisplay INT, IN p_EventStatus INT,
    IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT EventID FROM pribenix_EventThreads
        WHERE ClubID = p_ClubID AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
            AND (p_EventStatus IS NULL OR EventStatus = p_EventStatus)
        ORDER BY EventID DESC LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_EventThreads
        WHERE ClubID = p_ClubID AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
            AND (p_EventStatus IS NULL OR EventStatus = p_EventStatus);
END
GO

CREATE PROCEDURE pribenix_EventThreads_UpdateAuditingStatus(IN p_EventIDs LONGTEXT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_EventThreads SET AuditingStatus = p_AuditingStatus WHERE FIND_IN_SET(EventID, p_EventIDs);
END
GO

-- 删除活动及其成员、照片（及照片评论）、留言
CREATE PROCEDURE pribenix_EventThread_Delete(IN p_EventID INT)
BEGIN
    DELETE c FROM pribenix_EventPhotoComments c JOIN pribenix_EventPhotos p ON p.AttachmentID = c.AttachmentID WHERE p.EventID = p_EventID;
    DELETE FROM pribenix_EventPhotos WHERE EventID = p_EventID;
    DELETE FROM pribenix_EventPosts WHERE EventID = p_EventID;
    DELETE FROM pribenix_EventMembers WHERE EventID = p_EventID;
    DELETE FROM pribenix_EventThreads WHERE EventID = p_EventID;
END
GO

CREATE PROCEDURE pribenix_EventThreads_UpdateSiteCategory(IN p_FromSiteCategoryID INT, IN p_ToSiteCategoryID INT)
BEGIN
    UPDATE pribenix_EventThreads SET SiteCategoryID = p_ToSiteCategoryID WHERE SiteCategoryID = p_FromSiteCategoryID;
END
GO

-- 待处理数: 待审核(20)与需再审核(30)的活动、照片，待审核的照片评论与留言
CREATE PROCEDURE pribenix_Event_GetManageableCounts()
BEGIN
    SELECT (SELECT COUNT(*) FROM pribenix_EventThreads WHERE AuditingStatus = 20) AS WaitingAudit,
        (SELECT COUNT(*) FROM pribenix_EventThreads WHERE AuditingStatus = 30) AS ReAudit,
        (SELECT COUNT(*) FROM pribenix_EventPhotos WHERE AuditingStatus = 20) AS WaitingPhotoAudit,
        (SELECT COUNT(*) FROM pribenix_EventPhotos WHERE AuditingStatus = 30) AS EditeePhoto,
        (SELECT COUNT(*) FROM pribenix_EventPhotoComments WHERE AuditingStatus = 20) AS WaitingPhotoCommentAudit,
        (SELECT COUNT(*) FROM pribenix_EventPosts WHERE AuditingStatus = 20) AS WaitingPostAudit;
END
GO

CREATE PROCEDURE pribenix_EventMember_Get(IN p_UserID INT, IN p_EventID INT)
BEGIN
    SELECT * FROM pribenix_EventMembers WHERE UserID = p_UserID AND EventID = p_EventID;
END
GO

CREATE PROCEDURE pribenix_EventPhoto_Create(IN p_EventID INT, IN p_UserID INT, IN p_Author VARCHAR(64), IN p_FriendlyFileName VARCHAR(512),
    IN p_FileName VARCHAR(512), IN p_ContentType VARCHAR(64), IN p_ContentSize BIGINT, IN p_Height INT, IN p_Width INT,
    IN p_Description VARCHAR(2000), IN p_UserHostAddress VARCHAR(64), IN p_AuditingStatus INT, OUT p_AttachmentID INT)
BEGIN
    INSERT INTO pribenix_EventPhotos (EventID, UserID, Author, FriendlyFileName, FileName, ContentType, ContentSize, Height, Width,
        Description, UserHostAddress, AuditingStatus)
        VALUES (p_EventID, p_UserID, IFNULL(p_Author, ''), IFNULL(p_FriendlyFileName, ''), IFNULL(p_FileName, ''), IFNULL(p_ContentType, ''),
            IFNULL(p_ContentSize, 0), IFNULL(p_Height, 0), IFNULL(p_Width, 0), IFNULL(p_Description, ''), IFNULL(p_UserHostAddress, ''),
            IFNULL(p_AuditingStatus, 40));
    SET p_AttachmentID = LAST_INSERT_ID();
END
GO

CREATE PROCEDURE pribenix_EventPhoto_Get(IN p_AttachmentID INT)
BEGIN
    SELECT * FROM pribenix_EventPhotos WHERE AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_EventPhotos_GetForAdmin(IN p_UserID INT, IN p_Keywords VARCHAR(256), IN p_AuditingStatusForDisplay INT,
    IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT AttachmentID FROM pribenix_EventPhotos
        WHERE (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID)
            AND (IFNULL(p_Keywords, '') = '' OR FriendlyFileName LIKE CONCAT('%', p_Keywords, '%') OR Description LIKE CONCAT('%', p_Keywords, '%'))
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
        ORDER BY AttachmentID DESC LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_EventPhotos
        WHERE (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID)
            AND (IFNULL(p_Keywords, '') = '' OR FriendlyFileName LIKE CONCAT('%', p_Keywords, '%') OR Description LIKE CONCAT('%', p_Keywords, '%'))
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay);
END
GO

CREATE PROCEDURE pribenix_EventPhotos_UpdateAuditingStatus(IN p_AttachmentIDs LONGTEXT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_EventPhotos SET AuditingStatus = p_AuditingStatus WHERE FIND_IN_SET(AttachmentID, p_AttachmentIDs);
END
GO

CREATE PROCEDURE pribenix_EventPhoto_Delete(IN p_AttachmentID INT)
BEGIN
    DELETE FROM pribenix_EventPhotoComments WHERE AttachmentID = p_AttachmentID;
    DELETE FROM pribenix_EventPhotos WHERE AttachmentID = p_AttachmentID;
END
GO

-- 照片评论: 创建(Action 1)、更新(其他)
CREATE PROCEDURE pribenix_EventPhotoComment_CreateUpdate(IN p_Action INT, IN p_AttachmentID INT, IN p_UserID INT, IN p_Author VARCHAR(64),
    IN p_Body LONGTEXT, IN p_AuditingStatus INT, IN p_UserHostAddress VARCHAR(64), INOUT p_CommentID INT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_EventPhotoComments (AttachmentID, UserID, Author, Body, AuditingStatus, UserHostAddress)
            VALUES (p_AttachmentID, p_UserID, IFNULL(p_Author, ''), IFNULL(p_Body, ''), IFNULL(p_AuditingStatus, 40), IFNULL(p_UserHostAddress, ''));
        SET p_CommentID = LAST_INSERT_ID();
    ELSE
        UPDATE pribenix_EventPhotoComments SET Body = IFNULL(p_Body, ''), AuditingStatus = IFNULL(p_AuditingStatus, 40) WHERE CommentID = p_CommentID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_EventPhotoComments_UpdateAuditingStatus(IN p_CommentIDs LONGTEXT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_EventPhotoComments SET AuditingStatus = p_AuditingStatus WHERE FIND_IN_SET(CommentID, p_CommentIDs);
END
GO

CREATE PROCEDURE pribenix_EventPhotoComment_Delete(IN p_CommentID INT, IN p_AttachmentID INT)
BEGIN
    DELETE FROM pribenix_EventPhotoComments WHERE CommentID = p_CommentID AND AttachmentID = p_AttachmentID;
END
GO

CREATE PROCEDURE pribenix_EventPhotoComment_Get(IN p_CommentID INT)
BEGIN
    SELECT * FROM pribenix_EventPhotoComments WHERE CommentID = p_CommentID;
END
GO

CREATE PROCEDURE pribenix_EventPhotoComments_GetForAdmin(IN p_UserID INT, IN p_Keywords VARCHAR(256), IN p_AttachmentID INT,
    IN p_AuditingStatusForDisplay INT, IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT CommentID FROM pribenix_EventPhotoComments
        WHERE (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID) AND (IFNULL(p_AttachmentID, -1) <= 0 OR AttachmentID = p_AttachmentID)
            AND (IFNULL(p_Keywords, '') = '' OR Body LIKE CONCAT('%', p_Keywords, '%'))
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
        ORDER BY CommentID DESC LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_EventPhotoComments
        WHERE (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID) AND (IFNULL(p_AttachmentID, -1) <= 0 OR AttachmentID = p_AttachmentID)
            AND (IFNULL(p_Keywords, '') = '' OR Body LIKE CONCAT('%', p_Keywords, '%'))
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay);
END
GO

CREATE PROCEDURE pribenix_EventPost_Get(IN p_PostID INT)
BEGIN
    SELECT * FROM pribenix_EventPosts WHERE PostID = p_PostID;
END
GO

CREATE PROCEDURE pribenix_EventPosts_GetForAdmin(IN p_UserID INT, IN p_Keywords VARCHAR(256), IN p_AuditingStatusForDisplay INT,
    IN p_PageSize INT, IN p_PageIndex INT)
BEGIN
    DECLARE v_Offset BIGINT DEFAULT (GREATEST(IFNULL(p_PageIndex, 1), 1) - 1) * p_PageSize;
    SELECT PostID FROM pribenix_EventPosts
        WHERE (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID) AND (IFNULL(p_Keywords, '') = '' OR Body LIKE CONCAT('%', p_Keywords, '%'))
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay)
        ORDER BY PostID DESC LIMIT v_Offset, p_PageSize;
    SELECT COUNT(*) FROM pribenix_EventPosts
        WHERE (IFNULL(p_UserID, -1) <= 0 OR UserID = p_UserID) AND (IFNULL(p_Keywords, '') = '' OR Body LIKE CONCAT('%', p_Keywords, '%'))
            AND pribenix_AuditingStatusMatches(AuditingStatus, p_AuditingStatusForDisplay);
END
GO

CREATE PROCEDURE pribenix_EventPosts_UpdateAuditingStatus(IN p_PostIDs LONGTEXT, IN p_AuditingStatus INT)
BEGIN
    UPDATE pribenix_EventPosts SET AuditingStatus = p_AuditingStatus WHERE FIND_IN_SET(PostID, p_PostIDs);
END
GO

CREATE PROCEDURE pribenix_EventPost_Delete(IN p_PostID INT)
BEGIN
    DELETE FROM pribenix_EventPosts WHERE PostID = p_PostID;
END
GO

-- 角色在各应用中的权限(AllowType: 0 未设置, 1 允许, 2 拒绝)
CREATE TABLE pribenix_PermissionItemsInUserRoles (
    RoleID INT NOT NULL,
    ApplicationID INT NOT NULL,
    ItemKey VARCHAR(64) NOT NULL,
    AllowType INT NOT NULL DEFAULT 1,
    PRIMARY KEY (RoleID, ApplicationID, ItemKey)
)
GO

CREATE PROCEDURE pribenix_PermissionItemsInUserRole_Get(IN p_RoleID INT, IN p_ApplicationID INT)
BEGIN
    SELECT ItemKey, AllowType FROM pribenix_PermissionItemsInUserRoles WHERE RoleID = p_RoleID AND ApplicationID = p_ApplicationID;
END
GO

-- 圈子推荐的文件: 创建(1)、更新(2)、删除(4)；分页取数借用相册的 pribenix_gallery_FillIDs/pribenix_gallery_Count
CREATE PROCEDURE pribenix_ClubCommendFileThread_CreateUpdateDelete(IN p_Action INT, INOUT p_CommendID INT, IN p_ThreadID INT, IN p_ClubID INT,
    IN p_Commender VARCHAR(256), IN p_CommenderUserID INT, IN p_Author VARCHAR(256), IN p_AuthorUserID INT, IN p_Subject VARCHAR(512),
    IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT, IN p_ClubApplicationCommendStatus INT, IN p_AuditingStatus INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ClubCommendFileThreads (ThreadID, ClubID, Commender, CommenderUserID, Author, AuthorUserID, Subject, IsEssential,
            SpecialOrder, ClubApplicationCommendStatus, AuditingStatus, PropertyNames, PropertyValues)
        VALUES (p_ThreadID, p_ClubID, IFNULL(p_Commender, ''), IFNULL(p_CommenderUserID, 0), IFNULL(p_Author, ''), IFNULL(p_AuthorUserID, 0),
            IFNULL(p_Subject, ''), IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0), IFNULL(p_ClubApplicationCommendStatus, 0),
            IFNULL(p_AuditingStatus, 40), IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
        SET p_CommendID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ClubCommendFileThreads SET ThreadID = p_ThreadID, ClubID = p_ClubID, Commender = IFNULL(p_Commender, ''),
            CommenderUserID = IFNULL(p_CommenderUserID, 0), Author = IFNULL(p_Author, ''), AuthorUserID = IFNULL(p_AuthorUserID, 0),
            Subject = IFNULL(p_Subject, ''), IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0),
            ClubApplicationCommendStatus = IFNULL(p_ClubApplicationCommendStatus, 0), AuditingStatus = IFNULL(p_AuditingStatus, 40),
            PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, '')
            WHERE CommendID = p_CommendID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_ClubCommendFileThreads WHERE CommendID = p_CommendID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ClubCommendFileThread_Get(IN p_CommendID INT)
BEGIN
    SELECT * FROM pribenix_ClubCommendFileThreads WHERE CommendID = p_CommendID;
END
GO

CREATE PROCEDURE pribenix_ClubCommendFileThreads_Get(IN p_SqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_gallery_FillIDs(p_SqlPopulate);
    SELECT T.* FROM tmp_GalleryIDs I JOIN pribenix_ClubCommendFileThreads T ON T.CommendID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        CALL pribenix_gallery_Count(p_sqlCount);
    END IF;
END
GO

CREATE TABLE pribenix_ClubCommendedEvents (
    CommendID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ClubID INT NOT NULL,
    ThreadID INT NOT NULL,
    Commender VARCHAR(256) NOT NULL DEFAULT '',
    CommenderUserID INT NOT NULL DEFAULT 0,
    Author VARCHAR(256) NOT NULL DEFAULT '',
    AuthorUserID INT NOT NULL DEFAULT 0,
    Subject VARCHAR(512) NOT NULL DEFAULT '',
    IsEssential TINYINT(1) NOT NULL DEFAULT 0,
    SpecialOrder INT NOT NULL DEFAULT 0,
    ClubApplicationCommendStatus INT NOT NULL DEFAULT 0,
    AuditingStatus INT NOT NULL DEFAULT 40,
    CommendedDate DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    PropertyNames LONGTEXT NOT NULL DEFAULT '',
    PropertyValues LONGTEXT NOT NULL DEFAULT '',
    KEY IX_pribenix_ClubCommendedEvents_ClubID (ClubID)
)
GO

-- 圈子推荐的活动（按文件的写法）: 创建(1)、更新(2)、删除(4)
CREATE PROCEDURE pribenix_ClubCommendEvent_CreateUpdateDelete(IN p_Action INT, INOUT p_CommendID INT, IN p_ThreadID INT, IN p_ClubID INT,
    IN p_Commender VARCHAR(256), IN p_CommenderUserID INT, IN p_Author VARCHAR(256), IN p_AuthorUserID INT, IN p_Subject VARCHAR(512),
    IN p_IsEssential TINYINT(1), IN p_SpecialOrder INT, IN p_ClubApplicationCommendStatus INT, IN p_AuditingStatus INT,
    IN p_PropertyNames LONGTEXT, IN p_PropertyValues LONGTEXT)
BEGIN
    IF p_Action = 1 THEN
        INSERT INTO pribenix_ClubCommendedEvents (ThreadID, ClubID, Commender, CommenderUserID, Author, AuthorUserID, Subject, IsEssential,
            SpecialOrder, ClubApplicationCommendStatus, AuditingStatus, PropertyNames, PropertyValues)
        VALUES (p_ThreadID, p_ClubID, IFNULL(p_Commender, ''), IFNULL(p_CommenderUserID, 0), IFNULL(p_Author, ''), IFNULL(p_AuthorUserID, 0),
            IFNULL(p_Subject, ''), IFNULL(p_IsEssential, 0), IFNULL(p_SpecialOrder, 0), IFNULL(p_ClubApplicationCommendStatus, 0),
            IFNULL(p_AuditingStatus, 40), IFNULL(p_PropertyNames, ''), IFNULL(p_PropertyValues, ''));
        SET p_CommendID = LAST_INSERT_ID();
    ELSEIF p_Action = 2 THEN
        UPDATE pribenix_ClubCommendedEvents SET ThreadID = p_ThreadID, ClubID = p_ClubID, Commender = IFNULL(p_Commender, ''),
            CommenderUserID = IFNULL(p_CommenderUserID, 0), Author = IFNULL(p_Author, ''), AuthorUserID = IFNULL(p_AuthorUserID, 0),
            Subject = IFNULL(p_Subject, ''), IsEssential = IFNULL(p_IsEssential, 0), SpecialOrder = IFNULL(p_SpecialOrder, 0),
            ClubApplicationCommendStatus = IFNULL(p_ClubApplicationCommendStatus, 0), AuditingStatus = IFNULL(p_AuditingStatus, 40),
            PropertyNames = IFNULL(p_PropertyNames, ''), PropertyValues = IFNULL(p_PropertyValues, '')
            WHERE CommendID = p_CommendID;
    ELSEIF p_Action = 4 THEN
        DELETE FROM pribenix_ClubCommendedEvents WHERE CommendID = p_CommendID;
    END IF;
END
GO

CREATE PROCEDURE pribenix_ClubCommendEvent_Get(IN p_CommendID INT)
BEGIN
    SELECT * FROM pribenix_ClubCommendedEvents WHERE CommendID = p_CommendID;
END
GO

CREATE PROCEDURE pribenix_ClubCommendEvents_Get(IN p_SqlPopulate LONGTEXT, IN p_sqlCount LONGTEXT, IN p_returnRecordCount TINYINT(1),
    IN p_PageIndex INT, IN p_PageSize INT)
BEGIN
    CALL pribenix_gallery_FillIDs(p_SqlPopulate);
    SELECT T.* FROM tmp_GalleryIDs I JOIN pribenix_ClubCommendedEvents T ON T.CommendID = I.ItemID
        WHERE I.RowNo > p_PageIndex * p_PageSize AND I.RowNo <= (p_PageIndex + 1) * p_PageSize ORDER BY I.RowNo;
    IF p_returnRecordCount = 1 THEN
        CALL pribenix_gallery_Count(p_sqlCount);
    END IF;
END
GO

-- ===== Blog channel =====

-- 站点推荐的类别（由数据库输入）
CREATE TABLE pribenix_RecommendationTypes (
    TypeID INT NOT NULL PRIMARY KEY,
    ApplicationID INT NOT NULL,
    Name VARCHAR(128) NOT NULL DEFAULT ''
)
GO

CREATE PROCEDURE pribenix_RecommendationType_Get(IN p_TypeID INT)
BEGIN
    SELECT TypeID, ApplicationID, Name FROM pribenix_RecommendationTypes WHERE TypeID = p_TypeID;
END
GO

-- 日志附件：ThreadID 为0的是临时附件（日志创建后归入日志）
CREATE TABLE pribenix_BlogAttachments (
    AttachmentID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ThreadID INT NOT NULL DEFAULT 0,
    OwnerID INT NOT NULL DEFAULT 0,
    UserID INT NOT NULL DEFAULT 0,
    FileName VARCHAR(512) NOT NULL DEFAULT '',
    FriendlyFileName VARCHAR(512) NOT NULL DEFAULT '',
    ContentType VARCHAR(64) NOT NULL DEFAULT '',
    ContentSize INT NOT NULL DEFAULT 0,
    Height INT NOT NULL DEFAULT 0,
    Width INT NOT NULL DEFAULT 0,
    IsRemote TINYINT(1) NOT NULL DEFAULT 0,
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_BlogAttachments_ThreadID (ThreadID),
    KEY IX_pribenix_BlogAttachments_OwnerID (OwnerID)
)
GO

CREATE PROCEDURE pribenix_BlogAttachment_Create(OUT p_AttachmentID INT, IN p_ThreadID INT, IN p_OwnerID INT, IN p_UserID INT, IN p_FileName VARCHAR(512),
    IN p_FriendlyFileName VARCHAR(512), IN p_ContentType VARCHAR(64), IN p_ContentSize INT, IN p_Height INT, IN p_Width INT, IN p_IsRemote TINYINT(1))
BEGIN
    INSERT INTO pribenix_BlogAttachments (ThreadID, OwnerID, UserID, FileName, FriendlyFileName, ContentType, ContentSize, Height, Width, IsRemote)
        VALUES (p_ThreadID, p_OwnerID, p_UserID, p_FileName, p_FriendlyFileName, p_ContentType, p_ContentSize, p_Height, p_Width, p_IsRemote);
    SET p_AttachmentID = LAST_INSERT_ID();
END
GO

CREATE PROCEDURE pribenix_BlogAttachment_Delete(IN p_ID INT)
BEGIN
    DELETE FROM pribenix_BlogAttachments WHERE AttachmentID = p_ID;
END
GO

CREATE PROCEDURE pribenix_BlogAttachments_DeleteByThreadID(IN p_ID INT)
BEGIN
    DELETE FROM pribenix_BlogAttachments WHERE ThreadID = p_ID;
END
GO

CREATE PROCEDURE pribenix_BlogAttachments_DeleteByOwnerID(IN p_ID INT)
BEGIN
    SELECT DISTINCT ThreadID FROM pribenix_BlogAttachments WHERE OwnerID = p_ID;
    DELETE FROM pribenix_BlogAttachments WHERE OwnerID = p_ID;
END
GO

CREATE PROCEDURE pribenix_BlogAttachment_Get(IN p_ID INT)
BEGIN
    SELECT * FROM pribenix_BlogAttachments WHERE AttachmentID = p_ID;
END
GO

CREATE PROCEDURE pribenix_BlogAttachments_GetByThreadID(IN p_ID INT)
BEGIN
    SELECT * FROM pribenix_BlogAttachments WHERE ThreadID = p_ID ORDER BY AttachmentID;
END
GO

CREATE PROCEDURE pribenix_BlogAttachmentIDs_GetByOwnerID(IN p_ID INT)
BEGIN
    SELECT AttachmentID FROM pribenix_BlogAttachments WHERE OwnerID = p_ID ORDER BY AttachmentID DESC;
END
GO

CREATE PROCEDURE pribenix_BlogAttachmentIDs_GetTemporary(IN p_ID INT)
BEGIN
    SELECT AttachmentID FROM pribenix_BlogAttachments WHERE OwnerID = p_ID AND ThreadID = 0 ORDER BY AttachmentID;
END
GO

CREATE PROCEDURE pribenix_BlogAttachment_UpdateThreadID(IN p_ID INT, IN p_ThreadID INT)
BEGIN
    UPDATE pribenix_BlogAttachments SET ThreadID = p_ThreadID WHERE AttachmentID = p_ID;
END
GO
-- ===== Follow-ups: club activities =====
-- Club activities (ClubActivities.CreateClubActivity) and the members each one is sent to (ClubActivities.SendToClubMembers)
CREATE TABLE pribenix_ClubActivities (
    ActivityID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    ApplicationID INT NOT NULL DEFAULT 0,
    ClubID INT NOT NULL,
    LeadingActorUserID INT NOT NULL,
    LeadingActor VARCHAR(64) NOT NULL DEFAULT '',
    Subject VARCHAR(1024) NOT NULL DEFAULT '',
    Body LONGTEXT NOT NULL,
    RelativeItemID INT NOT NULL DEFAULT 0,
    RelativeItemName VARCHAR(512) NOT NULL DEFAULT '',
    DateCreated DATETIME(3) NOT NULL DEFAULT CURRENT_TIMESTAMP(3),
    KEY IX_pribenix_ClubActivities_ClubID (ClubID)
)
GO

CREATE TABLE pribenix_ClubActivitiesOfMembers (
    ActivityID INT NOT NULL,
    UserID INT NOT NULL,
    ApplicationID INT NOT NULL DEFAULT 0,
    PRIMARY KEY (ActivityID, UserID),
    KEY IX_pribenix_ClubActivitiesOfMembers_UserID (UserID)
)
GO

CREATE PROCEDURE pribenix_ClubActivity_Create(IN p_ApplicationID INT, IN p_ClubID INT, IN p_LeadingActorUserID INT, IN p_LeadingActor VARCHAR(64),
    IN p_Subject VARCHAR(1024), IN p_Body LONGTEXT, IN p_RelativeItemID INT, IN p_RelativeItemName VARCHAR(512), OUT p_ActivityID INT)
BEGIN
    INSERT INTO pribenix_ClubActivities (ApplicationID, ClubID, LeadingActorUserID, LeadingActor, Subject, Body, RelativeItemID, RelativeItemName)
        VALUES (p_ApplicationID, p_ClubID, p_LeadingActorUserID, p_LeadingActor, p_Subject, p_Body, p_RelativeItemID, p_RelativeItemName);
    SET p_ActivityID = LAST_INSERT_ID();
END
GO

CREATE PROCEDURE pribenix_ClubActivity_SendToMember(IN p_ActivityID INT, IN p_ApplicationID INT, IN p_UserID INT)
BEGIN
    INSERT IGNORE INTO pribenix_ClubActivitiesOfMembers (ActivityID, UserID, ApplicationID) VALUES (p_ActivityID, p_UserID, p_ApplicationID);
END
GO

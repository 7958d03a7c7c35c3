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

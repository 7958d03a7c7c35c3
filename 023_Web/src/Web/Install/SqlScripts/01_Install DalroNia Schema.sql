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

-- ===== Issue 8: full-text search index queue =====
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

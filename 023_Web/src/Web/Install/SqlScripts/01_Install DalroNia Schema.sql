-- PRIBENIX 3.2 database schema, MariaDB dialect.
-- Run by Install/Step3_1.aspx through the SQL Server stand-in, one piece between GO lines at a time.
-- Procedure parameters are named p_X (the stand-in binds the caller's @X to them).

CREATE TABLE pribenix_Users (
    UserID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    UserName VARCHAR(64) NOT NULL,
    DisplayName VARCHAR(64) NOT NULL DEFAULT '',
    Password VARCHAR(128) NOT NULL DEFAULT '',
    PasswordFormat INT NOT NULL DEFAULT 1,
    PrivateEmail VARCHAR(256) NOT NULL DEFAULT '',
    PublicEmail VARCHAR(256) NOT NULL DEFAULT '',
    UserType INT NOT NULL DEFAULT 1,
    IsActivated TINYINT(1) NOT NULL DEFAULT 1,
    IsBanned TINYINT(1) NOT NULL DEFAULT 0,
    Language VARCHAR(32) NOT NULL DEFAULT 'zh-CN',
    Theme VARCHAR(64) NOT NULL DEFAULT '',
    ThemeAppearance VARCHAR(64) NOT NULL DEFAULT '',
    `Rank` INT NOT NULL DEFAULT 0,
    DatabaseQuota INT NOT NULL DEFAULT 0,
    DatabaseQuotaUsed INT NOT NULL DEFAULT 0,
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
-- The initial password is "pribenix", stored as the upper-case hex MD5 hash (PasswordFormat 1).
CREATE PROCEDURE pribenix_system_CreateAdminUser(IN p_adminName VARCHAR(64))
BEGIN
    DECLARE v_UserID INT;
    INSERT INTO pribenix_Users (UserName, DisplayName, Password, PasswordFormat)
        VALUES (p_adminName, p_adminName, UPPER(MD5('pribenix')), 1);
    SET v_UserID = LAST_INSERT_ID();
    INSERT INTO pribenix_UsersInRoles (UserID, RoleID)
        SELECT v_UserID, RoleID FROM pribenix_Roles WHERE RoleName IN ('RegisteredUsers', 'Administrators');
END
GO

-- PRIBENIX 3.2 initial data, MariaDB dialect.
-- Run by Install/Step3_2_1.aspx before it creates the site administrator.

INSERT INTO pribenix_Roles (ApplicationID, RoleName, FriendlyRoleName, Description, IsBuiltIn) VALUES
    (0, 'RegisteredUsers', '注册用户', '所有注册用户', 1),
    (0, 'Administrators', '超级管理员', '拥有站点的全部管理权限', 1),
    (0, 'ContentAdministrators', '内容管理员', '管理站点内容', 1)
GO

-- PRIBENIX v3.1 to v3.2 database upgrade, MariaDB dialect.
-- Run by Upgrade/upgradeDatabase.aspx, one piece between GO lines at a time, on the database of web.config's writableConnection.
-- It adds what v3.2's tables have that v3.1's lack (the columns the attachment conversion ConvertHandle.ashx writes);
-- every statement checks first, so it runs on a v3.2 database too and changes nothing there.

-- Event photos carry their size; an event thread its featured photo (the event logo)
ALTER TABLE IF EXISTS pribenix_EventPhotos ADD COLUMN IF NOT EXISTS Height INT NOT NULL DEFAULT 0
GO

ALTER TABLE IF EXISTS pribenix_EventPhotos ADD COLUMN IF NOT EXISTS Width INT NOT NULL DEFAULT 0
GO

ALTER TABLE IF EXISTS pribenix_EventThreads ADD COLUMN IF NOT EXISTS FeaturedPhotoID INT NOT NULL DEFAULT 0
GO

-- Clubs say whether they have a logo
ALTER TABLE IF EXISTS pribenix_Clubs ADD COLUMN IF NOT EXISTS HasLogo TINYINT(1) NOT NULL DEFAULT 0
GO

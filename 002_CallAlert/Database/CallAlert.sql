-- CallAlert's database: every table, view, procedure and function the code names, in plain
-- T-SQL, with GO between batches. The database name is the default of the registry value
-- sqlDBName (Configuration.cs). The code mixes the case of names (@fkDevice/@fkdevice,
-- numPlanIndex/NumPlanIndex): the server's default case-insensitive collation is assumed.
CREATE DATABASE [CallAlert 1.3]
GO
USE [CallAlert 1.3]
GO

-- Alerts and what they trigger (ActionsDb, TriggersDb, TriggerActionsDb). The DataSets
-- ActionsDs/TriggersDs list exactly these columns: their generated inserts name them.
CREATE TABLE Actions (
  action_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  actionLabel nvarchar(100) NULL,
  actionType nvarchar(50) NULL,
  mailAddress nvarchar(255) NULL,
  phoneNumber nvarchar(50) NULL,
  imageURL nvarchar(1000) NULL,
  mailTemplatePath nvarchar(255) NULL,
  phoneTemplatePath nvarchar(255) NULL,
  sourcePhoneTemplatePath nvarchar(255) NULL,
  targetPhoneTemplatePath nvarchar(255) NULL,
  soundToPlay nvarchar(255) NULL,
  isActive bit NOT NULL DEFAULT 1,
  emergencyAlertTemplatePath nvarchar(255) NULL,
  saannounceEA_id int NOT NULL DEFAULT 0,
  saannounceEASecurityCode nvarchar(50) NULL
)
GO
CREATE TABLE Triggers (
  trigger_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  triggerName nvarchar(100) NULL,
  sourcePhoneNumber nvarchar(50) NULL,
  targetPhoneNumber nvarchar(50) NULL,
  isActive bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE TriggerActions (
  trigger_id int NOT NULL,
  action_id int NOT NULL,
  PRIMARY KEY (trigger_id, action_id)
)
GO
-- Ring sounds; "select *" has no ORDER BY, so the identity keeps the insertion order.
CREATE TABLE tblSound (
  sound_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  soundFile nvarchar(255) NOT NULL
)
GO
-- Written by the alert service (not in the tree); the code names only alertTime.
CREATE TABLE History (
  alertTime datetime NOT NULL DEFAULT getdate(),
  description nvarchar(1000) NULL
)
GO
CREATE TABLE PhoneMessages (
  message_id int IDENTITY(1,1) NOT NULL PRIMARY KEY,
  messageType nvarchar(50) NULL,
  messageSubject nvarchar(255) NULL,
  messageBody nvarchar(4000) NULL,
  [from] nvarchar(255) NULL,
  [to] nvarchar(255) NULL,
  sentDate datetime NULL,
  expireDate datetime NULL
)
GO

-- Local copies of CallManager's tables. Positional inserts ("insert into X values (...)")
-- fix the number and order of the columns of Device, DeviceNumPlanMap, DevicePool, Location,
-- CallingSearchSpace, NumPlan (the 5-value form), RoutePartition and extensionmobilitydynamic.
CREATE TABLE Device (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  name nvarchar(50) NOT NULL,
  description nvarchar(128) NULL,
  tkModel int NOT NULL,
  fkDevicePool uniqueidentifier NULL,
  fkCallingSearchSpace uniqueidentifier NULL,
  fkLocation uniqueidentifier NULL,
  location nvarchar(255) NULL,
  manager nvarchar(255) NULL,
  medicalInfo nvarchar(255) NULL,
  miscellaneous nvarchar(255) NULL,
  tkclass int NOT NULL,
  ipAddress_ nvarchar(50) NULL DEFAULT 'UNKNOWN',
  xmlEnabled bit NOT NULL DEFAULT 0,
  phoneType nvarchar(50) NULL,
  reserved int NOT NULL DEFAULT 0, -- the inserts write 0 here; nothing reads or names it
  ctiID int NOT NULL,
  ikDevice_DefaultProfile uniqueidentifier NULL
)
GO
CREATE TABLE DeviceNumPlanMap (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  fkDevice uniqueidentifier NULL,
  label nvarchar(50) NULL,
  fkNumPlan uniqueidentifier NULL,
  display nvarchar(50) NULL,
  ctiID int NULL,
  numPlanIndex int NULL,
  tkRingSetting int NULL
)
GO
CREATE TABLE DevicePool (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  name nvarchar(50) NULL,
  fkRegion uniqueidentifier NOT NULL
)
GO
CREATE TABLE Location (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  name nvarchar(50) NULL
)
GO
CREATE TABLE CallingSearchSpace (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  name nvarchar(50) NULL,
  description nvarchar(128) NOT NULL DEFAULT ''
)
GO
CREATE TABLE NumPlan (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  fkRoutePartition uniqueidentifier NULL,
  dNOrPattern nvarchar(50) NULL,
  lineID int NULL,
  description nvarchar(128) NULL
)
GO
CREATE TABLE RoutePartition (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  name nvarchar(50) NULL,
  description nvarchar(128) NULL
)
GO
CREATE TABLE extensionmobilitydynamic (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  fkdevice uniqueidentifier NOT NULL,
  fkdevice_currentloginprofile uniqueidentifier NOT NULL,
  logintime int NOT NULL
)
GO
-- CallManager's phone models (PhoneTypeEditor, AnalogPhonesSelector, getCMModelTypes).
CREATE TABLE TypeModel (
  enum int NOT NULL PRIMARY KEY,
  name nvarchar(100) NOT NULL
)
GO

-- Ringer control (001 RingerControl) and device groups (DevicePoolDb.getGroupDevicePools,
-- getRingSettings); nothing in CallAlert calls them.
CREATE TABLE PhonesLinesV (
  pkid uniqueidentifier NOT NULL PRIMARY KEY,
  lineNumber nvarchar(50) NULL,
  phone_guid uniqueidentifier NULL,
  line_guid uniqueidentifier NULL,
  ringSettingIdle int NULL,
  ringSettingActive int NULL
)
GO
CREATE TABLE SchedulesPhones (
  schedule_id int NOT NULL,
  phone_guid uniqueidentifier NOT NULL,
  line_guid uniqueidentifier NOT NULL,
  PRIMARY KEY (schedule_id, phone_guid, line_guid)
)
GO
CREATE TABLE GroupDeviceMap (
  groupFk int NOT NULL,
  deviceFk uniqueidentifier NOT NULL,
  PRIMARY KEY (groupFk, deviceFk)
)
GO
-- Read only by the troubleshooting report's unused saveDefaultLoad / saveComponentVersion.
CREATE TABLE Defaults (
  tkModel int NOT NULL PRIMARY KEY,
  loadInformation nvarchar(255) NULL
)
GO
CREATE TABLE ComponentVersion (
  softwareComponent nvarchar(255) NULL,
  version nvarchar(50) NULL,
  installationComponent nvarchar(255) NULL
)
GO

-- A phone's lines. No description, name, location, ipAddress_ or xmlEnabled here: the
-- queries joining LineV to Device name those unqualified.
CREATE VIEW LineV AS
SELECT d.pkid, np.dNOrPattern AS lineNumber, m.display AS lineDisplay, m.label AS lineLabel,
  l.name AS lineLocation, np.description AS lineDescription
FROM Device d
JOIN DeviceNumPlanMap m ON m.fkDevice = d.pkid
JOIN NumPlan np ON np.pkid = m.fkNumPlan
LEFT JOIN Location l ON l.pkid = d.fkLocation
GO
CREATE VIEW DeviceV AS
SELECT pkid, name, fkDevicePool FROM Device
GO
CREATE VIEW PhonesV AS
SELECT pkid AS phone_guid, name AS phoneName FROM Device
GO
CREATE VIEW RingerStatus AS
SELECT phone_guid, line_guid, lineNumber, ringSettingIdle, ringSettingActive FROM PhonesLinesV
GO

-- Phone type derived from the device name (Device inserts, AnalogPhonesSelector). The code
-- itself uses only 'Analog Phone', which AnalogPhonesSelector sets directly.
CREATE FUNCTION dbo.getPhoneType (@name nvarchar(50)) RETURNS nvarchar(50)
AS
BEGIN
  RETURN CASE WHEN @name LIKE 'SEP%' THEN 'IP Phone' ELSE 'Other' END
END
GO
-- Every active action, with isSelected (int 0/1) telling whether the trigger uses it.
CREATE PROCEDURE getActionsForTrigger @trigger_id int
AS
SELECT a.action_id, a.actionLabel, a.actionType,
  CASE WHEN EXISTS (SELECT 1 FROM TriggerActions t WHERE t.trigger_id = @trigger_id AND t.action_id = a.action_id)
    THEN 1 ELSE 0 END AS isSelected
FROM Actions a
WHERE a.isActive = 1
ORDER BY a.actionLabel
GO
CREATE PROCEDURE pullMessage @message_id int
AS
SELECT isnull(messageBody, '') AS messageBody FROM PhoneMessages WHERE message_id = @message_id
GO
CREATE PROCEDURE getRingSetting @device_pkid uniqueidentifier
AS
SELECT tkRingSetting FROM DeviceNumPlanMap WHERE fkDevice = @device_pkid
GO
CREATE PROCEDURE getRingSettings @groupId int
AS
SELECT m.fkDevice AS deviceFk, m.tkRingSetting
FROM GroupDeviceMap g JOIN DeviceNumPlanMap m ON m.fkDevice = g.deviceFk
WHERE g.groupFk = @groupId
GO
CREATE PROCEDURE getCMModelTypes
AS
SELECT enum, name FROM TypeModel ORDER BY name
GO
-- @models is the comma list kept in the registry value named by @phoneType; the code calls this
-- only with 'xmlEnabledModels': phones of those models take XML, the others don't. Phones set
-- to 'Analog Phone' (AnalogPhonesSelector) are left alone.
CREATE PROCEDURE setPhoneTypeByModel @phoneType nvarchar(50), @models nvarchar(4000)
AS
UPDATE Device
SET xmlEnabled = CASE WHEN ',' + @models + ',' LIKE '%,' + CAST(tkModel AS nvarchar(10)) + ',%' THEN 1 ELSE 0 END
WHERE @phoneType = 'xmlEnabledModels' AND isnull(phoneType, '') <> 'Analog Phone'
GO

-- The standard sounds: SoundsDb.delete keeps the first 31 rows; the default sound is
-- KotoEffect.raw (Configuration.soundToPlay). The other names are Cisco phones' standard rings.
INSERT INTO tblSound (soundFile) VALUES ('Analog1.raw'), ('Analog2.raw'), ('AreYouThereF.raw'),
  ('Bass.raw'), ('CallBack.raw'), ('Chirp1.raw'), ('Chirp2.raw'), ('Classic1.raw'), ('Classic2.raw'),
  ('ClockShop.raw'), ('Drums1.raw'), ('Drums2.raw'), ('FilmScore.raw'), ('HarpSynth.raw'),
  ('Jamaica.raw'), ('KotoEffect.raw'), ('MusicBox.raw'), ('Piano1.raw'), ('Piano2.raw'), ('Pop.raw'),
  ('Pulse1.raw'), ('Ring1.raw'), ('Ring2.raw'), ('Ring3.raw'), ('Ring4.raw'), ('Ring5.raw'),
  ('Ring6.raw'), ('Ring7.raw'), ('Sax1.raw'), ('Sax2.raw'), ('Vibe.raw')
GO
-- The models the code knows by number (001 PhoneTypeUtils, Utils.getCmeModel).
INSERT INTO TypeModel (enum, name) VALUES (7, 'Cisco 7960'), (8, 'Cisco 7940'), (9, 'Cisco 7935'),
  (115, 'Cisco 7941'), (119, 'Cisco 7971'), (124, 'Cisco 7914 14-Button Line Expansion Module'),
  (302, 'Cisco 7985'), (307, 'Cisco 7911'), (308, 'Cisco 7961G-GE'), (309, 'Cisco 7941G-GE'),
  (348, 'Cisco 7931'), (365, 'Cisco 7921'), (369, 'Cisco 7906'), (404, 'Cisco 7962'),
  (431, 'Cisco 7937'), (434, 'Cisco 7942'), (435, 'Cisco 7945'), (436, 'Cisco 7965'),
  (437, 'Cisco 7975'), (484, 'Cisco 7925'), (493, 'Cisco 9971'), (495, 'Cisco 6921'),
  (496, 'Cisco 6941'), (497, 'Cisco 6961'), (537, 'Cisco 9951'), (540, 'Cisco 8961'),
  (564, 'Cisco 6945'), (577, 'Cisco 7926'), (585, 'Cisco 8945'), (586, 'Cisco 8941'),
  (20000, 'Cisco 7905'), (30002, 'Cisco 7920'), (30006, 'Cisco 7970'), (30007, 'Cisco 7912'),
  (30016, 'Cisco IP Communicator'), (30018, 'Cisco 7961'), (30019, 'Cisco 7936')
GO

-- The save's database: the schema the scripts query, and the rows a new game starts with.
PRAGMA user_version = 1;

CREATE TABLE Companys (CID INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT, Money REAL DEFAULT 0, Energy INTEGER DEFAULT 0);
CREATE TABLE Buildings (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, BID INTEGER, Level INTEGER DEFAULT 1);
CREATE TABLE Vehicles (VID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VehicleTypeID INTEGER, VehicleColorID INTEGER DEFAULT 0, DetachStarted INTEGER DEFAULT 0, AutomaticSell INTEGER DEFAULT 0, PartsRemoved INTEGER DEFAULT 0, AutomaticSellCountdown REAL DEFAULT 0, CreateTime TEXT, LastUpdate TEXT);
CREATE TABLE VehicleParts (VPID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VID INTEGER, VehiclePartTypeID INTEGER, VehiclePartPrice REAL DEFAULT 0, VehiclePartSellPrice REAL DEFAULT 0, VehiclePartStatus REAL DEFAULT 1, VehiclePartPressStatus REAL DEFAULT 0, SecondsToDetach INTEGER DEFAULT 0, Collected INTEGER DEFAULT 0);
CREATE TABLE MiscellaneousItems (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, ItemID INTEGER, ItemCount INTEGER DEFAULT 0, UNIQUE (CID, ItemID));
CREATE TABLE MiscellaneousItemsVehicleInfo (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VID INTEGER, ItemID INTEGER);
CREATE TABLE DiagnosticScanner (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, DiagnosticID INTEGER, DiagnosticCount INTEGER DEFAULT 0);
CREATE TABLE DiagnosticRunning (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VID INTEGER, VRSID INTEGER, DiagnosticScannerID INTEGER, DiagnosticDurationLeft REAL);
CREATE TABLE DiagnosticResults (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VID INTEGER, VPID INTEGER, MaterialID INTEGER, DiagnosticScannerID INTEGER, NeedCount INTEGER, SubmitCount INTEGER DEFAULT 0);
CREATE TABLE CompanySkill (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, SkillID INTEGER, SkillLevel INTEGER);
CREATE TABLE CompanySkillUpdate (ID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, SkillID INTEGER, SkillLevel INTEGER, UpdateDuration REAL, DurationLeft REAL, SkillCategoryID INTEGER);
CREATE TABLE VehicleShowroom (VSID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, RetailSpace INTEGER DEFAULT 6);
CREATE TABLE VehicleShowroomSlot (VSSID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VSID INTEGER, VID INTEGER, SellPrice REAL DEFAULT 0, SecondsToSell REAL DEFAULT 0, SecondsToSellLeft REAL DEFAULT 0);
CREATE TABLE VehicleRampSlots (VRSID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VID INTEGER, VehicleRampSlotTypeID INTEGER DEFAULT 1);
CREATE TABLE VehicleParkSlots (VPSID INTEGER PRIMARY KEY AUTOINCREMENT, CID INTEGER, VID INTEGER, VehicleParkSlotTypeID INTEGER DEFAULT 1);

-- Company 1, the player's: an Oasis, stock (items 4 and 5 are illegal), one scanner with two uses,
-- a car on the ramp (VID 1), a diagnosed car in the park slot (VID 3) and one in the showroom (VID 2).
INSERT INTO Companys (CID, Name, Money, Energy) VALUES (1, 'Main Street Garage', 10000, 100);
INSERT INTO Buildings (CID, BID, Level) VALUES (1, 7, 1);
INSERT INTO MiscellaneousItems (CID, ItemID, ItemCount) VALUES (1, 1, 10), (1, 2, 5), (1, 4, 2), (1, 5, 1);
INSERT INTO DiagnosticScanner (CID, DiagnosticID, DiagnosticCount) VALUES (1, 1, 2);
INSERT INTO CompanySkill (CID, SkillID, SkillLevel) VALUES (1, 1, 1);
INSERT INTO Vehicles (VID, CID, VehicleTypeID, VehicleColorID, CreateTime, LastUpdate) VALUES
  (1, 1, 1, 1, '2026.1.12 - 9:05', '2026.1.12 - 9:05'),
  (2, 1, 1, 2, '2026.1.12 - 9:10', '2026.1.12 - 9:10'),
  (3, 1, 1, 3, '2026.1.12 - 9:15', '2026.1.12 - 9:15');
INSERT INTO VehicleParts (VPID, CID, VID, VehiclePartTypeID, VehiclePartPrice, VehiclePartStatus) VALUES
  (1, 1, 1, 1, 300, 0.6), (2, 1, 1, 2, 100, 0.85), (3, 1, 1, 3, 150, 0.97), (4, 1, 1, 7, 80, 0.75),
  (5, 1, 2, 1, 300, 1), (6, 1, 2, 2, 100, 1),
  (7, 1, 3, 1, 250, 0.5), (8, 1, 3, 7, 70, 0.8);
INSERT INTO DiagnosticResults (CID, VID, VPID, MaterialID, DiagnosticScannerID, NeedCount, SubmitCount) VALUES
  (1, 2, 5, 1, 1, 5, 5),
  (1, 3, 7, 1, 1, 3, 0), (1, 3, 7, 2, 1, 2, 0), (1, 3, 8, 3, 1, 1, 0);
INSERT INTO VehicleShowroom (VSID, CID, RetailSpace) VALUES (1, 1, 6);
INSERT INTO VehicleShowroomSlot (CID, VSID, VID) VALUES (1, 1, 2);
INSERT INTO VehicleRampSlots (VRSID, CID, VID) VALUES (1, 1, 1);
INSERT INTO VehicleParkSlots (VPSID, CID, VID) VALUES (1, 1, 3);

-- Company 2, an older save of the player's that can be deleted.
INSERT INTO Companys (CID, Name, Money, Energy) VALUES (2, 'Old Town Motors', 500, 20);
INSERT INTO Buildings (CID, BID, Level) VALUES (2, 1, 1);
INSERT INTO MiscellaneousItems (CID, ItemID, ItemCount) VALUES (2, 1, 3);
INSERT INTO Vehicles (VID, CID, VehicleTypeID, VehicleColorID, CreateTime, LastUpdate) VALUES (4, 2, 1, 0, '2025.3.6 - 18:40', '2025.3.6 - 18:40');
INSERT INTO VehicleParts (VPID, CID, VID, VehiclePartTypeID, VehiclePartPrice, VehiclePartStatus) VALUES (9, 2, 4, 1, 200, 0.9);
INSERT INTO VehicleShowroom (VSID, CID, RetailSpace) VALUES (2, 2, 6);
INSERT INTO VehicleRampSlots (VRSID, CID, VID) VALUES (2, 2, NULL);
INSERT INTO VehicleParkSlots (VPSID, CID, VID) VALUES (2, 2, 4);

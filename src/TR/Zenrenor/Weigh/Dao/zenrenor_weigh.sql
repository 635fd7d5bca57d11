-- Schema of the local database Dao/zenrenor_weigh.db, created from this file on start when the database is missing.
-- The views tdTransaction, tcUser and tvAcumulatedNetWeight serve the older names PrinterDao and CodeStepDao query.

CREATE TABLE TcUsersProfiles (
    UserProfileId INTEGER PRIMARY KEY,
    Profile       TEXT
);

CREATE TABLE TcUsers (
    UserId        INTEGER PRIMARY KEY,
    UserProfileId INTEGER,
    Name          TEXT,
    Password      TEXT,
    Email         TEXT,
    Token         TEXT,
    Status        INTEGER,
    Creation      TEXT,
    LastUpdate    TEXT
);

CREATE TABLE TdUserGroup (
    UserGroupId   INTEGER PRIMARY KEY,
    UserAdminId   INTEGER,
    UserId        INTEGER
);

CREATE TABLE TdInventories (
    InventoryId   INTEGER PRIMARY KEY,
    UserId        INTEGER,
    InventoryName TEXT,
    Status        INTEGER,
    Creation      TEXT,
    LastUpdate    TEXT
);

CREATE TABLE TcWarehouses (
    WarehouseId   INTEGER PRIMARY KEY,
    InventoryId   INTEGER,
    WarehouseName TEXT
);

CREATE TABLE TdLocations (
    LocationId    INTEGER PRIMARY KEY,
    WarehouseId   INTEGER,
    LocationName  TEXT,
    Description   TEXT,
    Code          TEXT
);

CREATE TABLE tcBusinessUnit (
    idBusinessUnit INTEGER PRIMARY KEY,
    vBusinessUnit  TEXT
);

CREATE TABLE tcProductType (
    idProductType INTEGER PRIMARY KEY,
    vProductType  TEXT
);

CREATE TABLE tcUnit (
    idUnit        INTEGER PRIMARY KEY,
    vUnit         TEXT,
    iStatus       INTEGER,
    dtCreation    TEXT,
    dtLastUpdate  TEXT
);

CREATE TABLE tcMaterialType (
    idMaterialType INTEGER PRIMARY KEY,
    vType          TEXT,
    iStatus        INTEGER,
    dtCreation     TEXT,
    dtLastUpdate   TEXT
);

CREATE TABLE tcTare (
    idTare         INTEGER PRIMARY KEY,
    idMaterialType INTEGER,
    fTare          REAL,
    vSize          TEXT,
    vDescription   TEXT,
    iStatus        INTEGER,
    dtCreation     TEXT,
    dtLastUpdate   TEXT
);

CREATE TABLE tcFile (
    idFile        INTEGER PRIMARY KEY,
    idFileType    INTEGER,
    vFilename     TEXT,
    vPath         TEXT,
    iStatus       INTEGER,
    dtCreation    TEXT,
    dtLastUpdate  TEXT
);

CREATE TABLE tcProduct (
    idProduct          INTEGER PRIMARY KEY,
    vCode              TEXT,
    vName              TEXT,
    idProductType      INTEGER,
    idBusinessUnit     INTEGER,
    idUnit             INTEGER,
    idTare             INTEGER,
    fTheoreticalWeight REAL,
    fWidth             REAL,
    fHeight            REAL,
    fThickness         REAL,
    idWarehouse        INTEGER,
    idFile             INTEGER,
    iCategory          INTEGER,
    vDescription       TEXT,
    iStatus            INTEGER,
    dtCreation         TEXT,
    dtLastUpdate       TEXT
);

CREATE TABLE TdInventoryItems (
    InventoryItemId   INTEGER PRIMARY KEY,
    InventoryId       INTEGER,
    ProductId         INTEGER,
    QuantityOnHand    INTEGER,
    QuantityAvailable INTEGER,
    Status            INTEGER,
    Creation          TEXT,
    LastUpdate        TEXT
);

CREATE TABLE TdTransactions (
    TransactionId   INTEGER PRIMARY KEY,
    UserId          INTEGER,
    ProductId       INTEGER,
    TransactionType INTEGER,
    Weight          REAL,
    Tare            REAL,
    NetWeight       REAL,
    TotalPieces     INTEGER,
    Comment         TEXT,
    Folio           TEXT,
    Step            INTEGER,
    Status          INTEGER,
    Creation        TEXT,
    LastUpdate      TEXT
);

CREATE TABLE tcDeviceConfiguration (
    idDeviceConfiguration INTEGER PRIMARY KEY,
    idCommunicationType   INTEGER,
    idDevice              INTEGER,
    vName                 TEXT,
    vPortName             TEXT,
    iBaudRate             INTEGER,
    iParity               INTEGER,
    iDataBits             INTEGER,
    iStopBits             INTEGER,
    iHandshake            INTEGER,
    vIp                   TEXT,
    iPort                 INTEGER,
    vEndControl           TEXT,
    iStatus               INTEGER,
    dtCreation            TEXT,
    dtLastUpdate          TEXT
);

CREATE VIEW tdTransaction AS
SELECT TransactionId   AS idTransaction,
       UserId          AS idUser,
       ProductId       AS idProduct,
       TransactionType AS iTransactionType,
       Weight          AS fWeight,
       Tare            AS fTare,
       NetWeight       AS fNetWeight,
       TotalPieces     AS iTotalPieces,
       Comment         AS vComment,
       Folio           AS vFolio,
       Step            AS iStep,
       Status          AS iStatus,
       Creation        AS dtCreation,
       LastUpdate      AS dtLastUpdate
FROM TdTransactions;

CREATE VIEW tcUser AS
SELECT UserId AS idUser, UserProfileId AS idUserProfile, Name AS vName, Email AS vEmail,
       Status AS iStatus, Creation AS dtCreation, LastUpdate AS dtLastUpdate
FROM TcUsers;

CREATE VIEW tvAcumulatedNetWeight AS
SELECT Folio AS vFolio, Step AS iStep, SUM(NetWeight) AS fNetWeight
FROM TdTransactions
GROUP BY Folio, Step;

-- Rows the program hard-codes: profiles (Common ID_USER_PROFILE_*), the default inventory, warehouse and location
-- (Common NAME_*_DEFAULT), business unit, product type and file 1, the units (Common UNIT_*) and a material type.
INSERT INTO TcUsersProfiles (UserProfileId, Profile) VALUES (1, 'admin'), (2, 'storer'), (3, 'warehouser'), (4, 'supervisor'), (5, 'master');
INSERT INTO TdInventories (InventoryId, UserId, InventoryName, Status, Creation, LastUpdate) VALUES (1, 0, 'My Inventory', 1, datetime('now'), datetime('now'));
INSERT INTO TcWarehouses (WarehouseId, InventoryId, WarehouseName) VALUES (1, 1, 'My Warehouse');
INSERT INTO TdLocations (LocationId, WarehouseId, LocationName, Description, Code) VALUES (1, 1, 'My Location', '', '');
INSERT INTO tcBusinessUnit (idBusinessUnit, vBusinessUnit) VALUES (1, 'General');
INSERT INTO tcProductType (idProductType, vProductType) VALUES (1, 'General');
INSERT INTO tcUnit (idUnit, vUnit, iStatus, dtCreation, dtLastUpdate) VALUES (1, 'kg', 1, datetime('now'), datetime('now')), (2, 'lb', 1, datetime('now'), datetime('now')), (3, 'oz', 1, datetime('now'), datetime('now'));
INSERT INTO tcMaterialType (idMaterialType, vType, iStatus, dtCreation, dtLastUpdate) VALUES (1, 'Plastic', 1, datetime('now'), datetime('now'));
INSERT INTO tcFile (idFile, idFileType, vFilename, vPath, iStatus, dtCreation, dtLastUpdate) VALUES (1, 1, 'placeholder.jpg', '/Resources/placeholder.jpg', 1, datetime('now'), datetime('now'));

-- EPDB (GalbelorPartDataBase) schema.
-- Plain MariaDB form: no FOREIGN KEY constraints (links are given as comments,
-- "-> Table.`Col`"), every table has a single-column PRIMARY KEY (the table viewer
-- edits a row by it), flags are TINYINT(1), ids are signed INT.
-- File is UTF-8 (column names contain "°").

SET NAMES utf8mb4;

-- ---------------------------------------------------------------- parts
CREATE TABLE `PartNumber` (
  `Part Number`         VARCHAR(64)  NOT NULL,
  `Value`               VARCHAR(255) NULL,
  `Short Description`   VARCHAR(255) NULL,
  `Part Type`           VARCHAR(64)  NULL,          -- -> PartType.`Part Type`
  `Case`                VARCHAR(64)  NULL,          -- -> Case.`Case` ; 'VOID' = none
  `Schematic Part`      VARCHAR(512) NULL,          -- path, 'L:\CAPTURE_LIB\...', 'NONE', 'VOID'
  `PCB_Footprint`       VARCHAR(255) NULL,          -- copied from Case.`Allegro_PCB_Footprint`
  `ALT_SYMBOLS`         VARCHAR(255) NULL,          -- ';'-separated, copied from Case
  `ECAD Status`         INT          NULL,          -- 1 OK, 2 not OK   -> ECADStatus.`ID`
  `Multi-Source Status` INT          NULL,          -- -> MultiSourceStatus.`ID`
  `WorkflowStatus`      INT          NULL DEFAULT 1,-- 1 New,2 Qualification,3 Rejected,4 Implemented,5 (deleted, log only)
  `WorkflowUser`        VARCHAR(64)  NULL,
  PRIMARY KEY (`Part Number`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Case` (
  `Case`                  VARCHAR(64)  NOT NULL,
  `Allegro_PCB_Footprint` VARCHAR(255) NULL,
  `ALT_SYMBOLS`           VARCHAR(255) NULL,
  PRIMARY KEY (`Case`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `PartType` (                          -- the part types a PN may take
  `Part Type` VARCHAR(64) NOT NULL,
  PRIMARY KEY (`Part Type`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- lookup tables behind the SqlListPNDesign / SqlListPNQuality associations: code -> label.
CREATE TABLE `ECADStatus` (
  `ID`          INT         NOT NULL,
  `ECAD status` VARCHAR(64) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MultiSourceStatus` (
  `ID`                  INT         NOT NULL,
  `Multi-source status` VARCHAR(64) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `WorkflowStatus` (
  `ID`              INT         NOT NULL,
  `Workflow Status` VARCHAR(64) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MfrPartNumber` (                     -- manufacturer part (MPN)
  `ID`                          INT          NOT NULL AUTO_INCREMENT,
  `Mfr Item No`                 VARCHAR(128) NULL,
  `Purchasing & Quality Status` INT          NULL,  -- 1 accepted, 4 restricted
  `WorkflowUser`                VARCHAR(64)  NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `PartNumberAssembly` (                -- PN <-> MPN link (n:m)
  `ID`                 INT         NOT NULL AUTO_INCREMENT,
  `Part Number`        VARCHAR(64) NOT NULL,                 -- -> PartNumber.`Part Number`
  `Mfr Part Number ID` INT         NOT NULL,                 -- -> MfrPartNumber.`ID`
  `Quantity`           INT         NULL,                     -- how many of the MPN make the PN
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MatesWith` (
  `ID`          INT         NOT NULL AUTO_INCREMENT,
  `PartNumber1` VARCHAR(64) NOT NULL,              -- -> PartNumber.`Part Number`
  `PartNumber2` VARCHAR(64) NOT NULL,              -- -> PartNumber.`Part Number`
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `Stock` (
  `ID`            INT         NOT NULL AUTO_INCREMENT,
  `Part Number`   VARCHAR(64) NOT NULL,            -- -> PartNumber.`Part Number`
  `Stock`         INT         NOT NULL DEFAULT 0,  -- quantity on hand
  `Cabinet/Shelf` VARCHAR(32) NULL,                -- 'PT' (pater noster), 'CA_418_01' (carousel), shelves
  `Drawer`        VARCHAR(8)  NULL,                -- 1..42 PT, 1..66 CA
  `Box`           VARCHAR(8)  NULL,                -- 1..12 PT, 1..90 CA
  `Conditioning`  INT         NULL,           
  `On Order`      TINYINT(1)  NOT NULL DEFAULT 0,
  `Reserved`      TINYINT(1)  NOT NULL DEFAULT 0,
  `PCBA prod.`    VARCHAR(64) NULL,                -- the PCBA the stock on order is for
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- boards
CREATE TABLE `Projects` (
  `Project` VARCHAR(128) NOT NULL,
  PRIMARY KEY (`Project`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `PCBAssembly` (
  `PCB`           VARCHAR(64)  NOT NULL,           -- e.g. JALVEVIK123_01A
  `Revision`      VARCHAR(16)  NULL,
  `Description`   VARCHAR(255) NULL,
  `Designer`      VARCHAR(64)  NULL,
  `Project`       VARCHAR(128) NULL,               -- -> Projects.`Project`
  `Date Creation` DATE         NULL,
  `Path`          VARCHAR(512) NULL,               -- V:\EnCours\<board>\A60\ (trailing '\')
  `Schematic PDF` VARCHAR(512) NULL,
  `Layout PDF`    VARCHAR(512) NULL,
  `PCB tech file` VARCHAR(512) NULL,
  `Archived`      TINYINT(1)   NOT NULL DEFAULT 0,
  `Protected`     TINYINT(1)   NOT NULL DEFAULT 0,
  `Import OK`     TINYINT(1)   NOT NULL DEFAULT 0,
  `Date Import`   DATE         NULL,
  PRIMARY KEY (`PCB`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- column order = order of the code's InsertInTable("BOM", ...) lists; the
-- modified-ref CSV header is SELECT * column order.
CREATE TABLE `BOM` (
  `PCB`               VARCHAR(64)  NOT NULL,          -- -> PCBAssembly.`PCB`
  `Item Number`       INT          NULL,
  `Quantity`          INT          NULL,
  `Value`             VARCHAR(255) NULL,              -- 'NC', 'SC', 'TP', 'VIS' are special
  `Short Description` VARCHAR(255) NULL,
  `Part Number`       VARCHAR(64)  NULL,              -- -> PartNumber.`Part Number`
  `Part Reference`    VARCHAR(64)  NULL,              -- one ref-des per row (R12)
  `BOM ID`            INT          NOT NULL AUTO_INCREMENT,
  `PCB Footprint`     VARCHAR(255) NULL DEFAULT '',
  `ALT_SYMBOLS`       VARCHAR(255) NULL DEFAULT '',
  `Comment`           VARCHAR(255) NULL,
  `NoExport`          TINYINT(1)   NOT NULL DEFAULT 0,
  `Modified`          TINYINT(1)   NOT NULL DEFAULT 0,
  `Added`             TINYINT(1)   NOT NULL DEFAULT 0,
  `SC_PN`             VARCHAR(64)  NULL,              -- -> PartNumber.`Part Number` when Value='SC'
  `OldFieldValue`     VARCHAR(600) NULL,              -- 'Val:<value>|SDesc:<short description>'
  PRIMARY KEY (`BOM ID`),
  KEY `ix_BOM_PCB` (`PCB`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- manufacturing
CREATE TABLE `AssemblyType` (                      -- MFGorder.`Type` code -> label (2 = PCB)
  `ID`   INT         NOT NULL,
  `Type` VARCHAR(32) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `MFGorder` (
  `MFG Order`  INT          NOT NULL AUTO_INCREMENT,
  `PCBA`       VARCHAR(64)  NULL,                    -- -> PCBAssembly.`PCB`
  `Type`       INT          NULL,                    -- 2 = PCB (no DN allowed) -> AssemblyType.`ID`
  `MFG Name`   VARCHAR(128) NULL,                    -- the manufacturer of the boards
  `Boards Qty` INT          NULL,
  `Date`       DATE         NULL,
  `Offer link` VARCHAR(512) NULL,
  PRIMARY KEY (`MFG Order`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `BL` (                                -- delivery notes (bons de livraison)
  `DN N°`         INT          NOT NULL AUTO_INCREMENT,
  `MFG Order`     INT          NOT NULL,             -- -> MFGorder.`MFG Order`
  `Emission Date` DATE         NULL,
  `Sent`          TINYINT(1)   NOT NULL DEFAULT 0,
  `ToPT`          TINYINT(1)   NOT NULL DEFAULT 0,   -- DN prepared into the SM902 pater noster
  `Remark`        VARCHAR(255) NULL,
  PRIMARY KEY (`DN N°`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `BOMorder` (                          -- parts prepared / sent / supplied for a DN
  `N°`            INT         NOT NULL AUTO_INCREMENT,
  `PN`            VARCHAR(64) NOT NULL,            -- -> PartNumber.`Part Number`
  `DN N°`         INT         NOT NULL,            -- -> BL.`DN N°`
  `Unitary Qty`   INT         NULL,
  `Delivered Qty` INT         NULL DEFAULT 0,
  `Returned`      TINYINT(1)  NOT NULL DEFAULT 0,
  `SuppliedMFR`   TINYINT(1)  NOT NULL DEFAULT 0,
  PRIMARY KEY (`N°`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `BOMorderPT` (                        -- parts moved from standard stock to PT for a DN
  `N°`               INT          NOT NULL AUTO_INCREMENT,
  `PN`               VARCHAR(64)  NOT NULL,        -- -> PartNumber.`Part Number`
  `DN N°`            INT          NOT NULL,        -- -> BL.`DN N°`
  `Unitary Qty`      INT          NULL,
  `Delivered Qty`    INT          NULL DEFAULT 0,
  `Stock ID`         INT          NULL,            -- -> Stock.`ID` (source, alias STD)
  `MovedToPTStockID` INT          NULL,            -- -> Stock.`ID` (PT location, alias PT)
  `Remark`           VARCHAR(255) NULL,
  PRIMARY KEY (`N°`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

-- ---------------------------------------------------------------- users
CREATE TABLE `UserRights` (                        -- one row a MariaDB account: what its user may do
  `User`           VARCHAR(64)  NOT NULL,          -- the MariaDB account name
  `WindowsName`    VARCHAR(64)  NULL,              -- the user's name on the file server (ProtectPath)
  `Update`         TINYINT(1)   NOT NULL DEFAULT 0,
  `AdminPanel`     TINYINT(1)   NOT NULL DEFAULT 0,
  `UserTools`      TINYINT(1)   NOT NULL DEFAULT 0,
  `CryptTools`     TINYINT(1)   NOT NULL DEFAULT 0,
  `TableTools`     TINYINT(1)   NOT NULL DEFAULT 0,
  `ArchiveProtect` TINYINT(1)   NOT NULL DEFAULT 0,
  PRIMARY KEY (`User`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

CREATE TABLE `WorkflowLog` (                       -- the workflow status changes of PNs and MPNs
  `ID`      INT          NOT NULL AUTO_INCREMENT,
  `Type`    VARCHAR(8)   NOT NULL,                 -- PN or MPN
  `Item`    VARCHAR(64)  NOT NULL,                 -- the part number or the MPN ID
  `Status`  INT          NOT NULL,                 -- 1 New,2 Qualification,3 Rejected,4 Implemented,5 deleted
  `User`    VARCHAR(64)  NULL,
  `Date`    DATETIME     NULL,
  `Comment` VARCHAR(255) NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8mb4;

INSERT INTO `ECADStatus` VALUES (1,'OK'),(2,'Not OK');
INSERT INTO `MultiSourceStatus` VALUES (0,'No accepted MPN'),(1,'Single source'),(2,'Multi-source');
INSERT INTO `WorkflowStatus` VALUES (1,'New'),(2,'Qualification'),(3,'Rejected'),(4,'Implemented'),(5,'Deleted');
INSERT INTO `AssemblyType` VALUES (1,'PCBA'),(2,'PCB');

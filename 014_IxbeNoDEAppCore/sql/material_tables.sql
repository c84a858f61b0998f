-- Material inventory properties as CommonService reads them (FINVPTYID 10003: the BOM property).
CREATE TABLE IF NOT EXISTS t_BD_MaterialInvPty (
  FENTRYID int NOT NULL PRIMARY KEY,
  FMATERIALID int NOT NULL,
  FINVPTYID int NOT NULL,
  FISENABLE char(1) NOT NULL DEFAULT '0'
);

-- VIP platform (retail) card tables the VIP card service reads when the development parameter
-- FVipPlatform is 1: cards, their members, card types and branches, in plain form for the host database.
CREATE TABLE IF NOT EXISTS CMK_T_VIP_CARD (
  FCardID int NOT NULL PRIMARY KEY, FNUMBER varchar(80) NOT NULL, FVIPMEMBERID int, FBranchID int, FCARDTYPEID int, FDATEEND datetime,
  FCONSUMEPASSWORD varchar(80), FDOCUMENTSTATUS char(1), FFORBIDSTATUS char(1), FCARDSTATUS char(1));
CREATE TABLE IF NOT EXISTS CMK_T_VIP_Member (FVIPID int NOT NULL PRIMARY KEY, FNUMBER varchar(80), FBranchID int);
CREATE TABLE IF NOT EXISTS CMK_T_VIP_Member_L (FVIPID int NOT NULL, FLocaleID int NOT NULL, FNAME varchar(80), PRIMARY KEY (FVIPID, FLocaleID));
CREATE TABLE IF NOT EXISTS CMK_T_VIP_CARDTYPE (FCardTypeID int NOT NULL PRIMARY KEY, FNUMBER varchar(80));
CREATE TABLE IF NOT EXISTS CMK_T_VIP_CARDTYPE_L (FCardTypeID int NOT NULL, FLocaleId int NOT NULL, FNAME varchar(80), PRIMARY KEY (FCardTypeID, FLocaleId));
CREATE TABLE IF NOT EXISTS CMK_LS_Branch (FID int NOT NULL PRIMARY KEY, FNUMBER varchar(80));
CREATE TABLE IF NOT EXISTS CMK_LS_Branch_L (FID int NOT NULL, FLocaleID int NOT NULL, FNAME varchar(80), PRIMARY KEY (FID, FLocaleID));

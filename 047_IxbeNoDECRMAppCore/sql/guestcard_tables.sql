-- Member cards as CommonService's number checks read them (card number; serial number per locale).
CREATE TABLE IF NOT EXISTS T_CRM_GUESTCARD (
  FID int NOT NULL PRIMARY KEY,
  FNUMBER varchar(80) NOT NULL
);
CREATE TABLE IF NOT EXISTS T_CRM_GUESTCARD_L (
  FPKID int NOT NULL PRIMARY KEY,
  FID int NOT NULL,
  FLOCALEID int NOT NULL,
  FNAME varchar(255)
);

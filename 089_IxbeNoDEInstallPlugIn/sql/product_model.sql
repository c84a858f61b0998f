-- The product model table the installer clears the catering demo record from (on a subscription
-- version only), with that demo record.
CREATE TABLE IF NOT EXISTS T_BD_PRODUCTMODEL (FID VARCHAR(36) NOT NULL PRIMARY KEY, FPACKAGEID VARCHAR(50));
REPLACE INTO T_BD_PRODUCTMODEL (FID, FPACKAGEID) VALUES ('1D69BBE3-DAE4-40F7-BCBE-D0943D9364AE', 'K3Cloud_ERP_CY');

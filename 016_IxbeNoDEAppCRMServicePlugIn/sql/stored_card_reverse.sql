-- Two top-ups (CRM_StoredCard, rows of T_CRM_CARDJOURNALACCOUNT) pushed together to their reversal
-- (StoredCardToStoredCardConvert): top-up 1 on card 31 (100 principal), top-up 2 on card 32 (20
-- principal), both paid by settlement type 1 (not a recharge coupon), no POS flow. The amount columns
-- hold what the rule gives each reversal bill (the top-up negated): 50 principal off each card. Run after
-- amt_transfer.sql, which makes the cards' table and an empty card journal.
CREATE TABLE IF NOT EXISTS T_CRM_GUESTCARD_ISSUE (FENTRYID bigint NOT NULL PRIMARY KEY, FID bigint, FISSUEORGID bigint);
DELETE FROM T_CRM_GUESTCARD WHERE FID IN (31, 32);
INSERT INTO T_CRM_GUESTCARD (FID, FNUMBER, FPRINCIPALBALANCE, FCURRENTBALANCE, FUSEORGID)
  VALUES (31, 'VIP0031', 100, 100, 1), (32, 'VIP0032', 20, 20, 1);
DROP TABLE IF EXISTS T_BD_SETTLETYPE, T_BD_SETTLETYPE_L;
CREATE TABLE T_BD_SETTLETYPE (FID int NOT NULL PRIMARY KEY, FNUMBER varchar(30), FSETTLECATEGORY int);
CREATE TABLE T_BD_SETTLETYPE_L (FPKID int NOT NULL PRIMARY KEY, FID int, FLOCALEID int, FNAME varchar(80));
INSERT INTO T_BD_SETTLETYPE VALUES (1, 'JSFS01', 1);
INSERT INTO T_BD_SETTLETYPE_L VALUES (1, 1, 2052, 'Cash');
ALTER TABLE T_CRM_CARDJOURNALACCOUNT ADD COLUMN IF NOT EXISTS FPOSFLOWID varchar(100);
INSERT INTO T_CRM_CARDJOURNALACCOUNT (FID, FBILLNO, FORGID, FGUESTCARDID, FRECEIPTID, FREALFILLINGAMOUNT, FPRESENTAMOUNT, FPOINTDECIMAL)
  VALUES (1, 'CZ0001', 1, 31, 1, -50, 0, 0), (2, 'CZ0002', 1, 32, 1, -50, 0, 0);

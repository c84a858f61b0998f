-- Organisations the CRM report filters (BosHost's DE_CRM_CardActiveFilter) offer in their
-- organisation fields: id, number and name.
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80));
REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (1, 'S001', 'Demo shop'), (2, 'S002', 'Second shop');
-- A member card of each organisation, for the card number typed into the filter.
CREATE TABLE IF NOT EXISTS T_CRM_GUESTCARD (FID int NOT NULL PRIMARY KEY, FNUMBER varchar(80) NOT NULL);
ALTER TABLE T_CRM_GUESTCARD ADD COLUMN IF NOT EXISTS FUSEORGID bigint DEFAULT 0;
DELETE FROM T_CRM_GUESTCARD WHERE FID IN (51, 52);
INSERT INTO T_CRM_GUESTCARD (FID, FNUMBER, FUSEORGID) VALUES (51, 'VIP0051', 1), (52, 'VIP0052', 2);

-- The feel (taste) groups of the feel info list's group tree (POS_FeelKind, parent FPARENTID, root 0):
-- the two first-level groups 12568 and 12569, 12570 under 12568 (empty), 12571 under 12569 (holding feel 201);
-- the feels (POS_Feels) and the log of deleted groups (POS_FeelKind_Del).
DROP TABLE IF EXISTS POS_FeelKind, POS_FeelKind_Del, POS_Feels;
CREATE TABLE POS_FeelKind (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80), FPARENTID BIGINT);
CREATE TABLE POS_FeelKind_Del (FGUIID VARCHAR(36), FID BIGINT, FMODIFYDATE DATETIME, FSHOPID BIGINT);
CREATE TABLE POS_Feels (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FFEELKINDID BIGINT, FHASSENDPLATFORM INT DEFAULT 0);
INSERT INTO POS_FeelKind VALUES (12568, '1', '页脚备注', 0), (12569, '2', '报餐要求', 0), (12570, '101', '少辣', 12568), (12571, '201', '加急', 12569);
INSERT INTO POS_Feels VALUES (201, 'K01', 12571, 0);

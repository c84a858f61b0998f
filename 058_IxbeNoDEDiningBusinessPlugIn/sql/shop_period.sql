-- Business periods (POS_ShopPeriod) of shop 1: lunch (enabled), a second lunch overlapping it, an
-- evening period and an afternoon tea starting when lunch ends (all disabled).
DROP TABLE IF EXISTS POS_ShopPeriod, POS_ShopPeriod_L;
CREATE TABLE POS_ShopPeriod (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), BEGINTIME VARCHAR(8), ENDTIME VARCHAR(8), FUSEORGID BIGINT, FFORBIDSTATUS CHAR(1));
CREATE TABLE POS_ShopPeriod_L (FID BIGINT NOT NULL, FNAME VARCHAR(80), FLOCALEID INT);
INSERT INTO POS_ShopPeriod VALUES (100001, 'SD01', '11:00', '14:00', 1, 'A'),
                                  (100002, 'SD02', '13:00', '15:00', 1, 'B'),
                                  (100003, 'SD03', '17:00', '21:00', 1, 'B'),
                                  (100004, 'SD04', '14:00', '16:00', 1, 'B');
INSERT INTO POS_ShopPeriod_L VALUES (100001, '午市', 2052), (100002, '午市二', 2052), (100003, '晚市', 2052), (100004, '下午茶', 2052);

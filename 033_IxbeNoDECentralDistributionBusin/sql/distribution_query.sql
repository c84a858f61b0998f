-- Announcement 1 ("Spring menu") handed out to shops S001 and S002 (033's DistributionQuery, the form
-- JALMEREN_SCMS_DistributionQuery opened from an announcement).
DROP TABLE IF EXISTS T_ORG_Organizations;
CREATE TABLE T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80),
  FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1));
INSERT INTO T_ORG_Organizations VALUES (1, 'S001', 'Demo shop', 'A', 'C'), (3, 'S002', 'Second shop', 'A', 'C');
DROP TABLE IF EXISTS T_ORG_Organizations_L;
CREATE TABLE T_ORG_Organizations_L (FPKID BIGINT NOT NULL PRIMARY KEY, FORGID BIGINT, FLOCALEID INT, FNAME VARCHAR(80));
INSERT INTO T_ORG_Organizations_L VALUES (1, 1, 2052, 'Demo shop'), (2, 3, 2052, 'Second shop');
DROP TABLE IF EXISTS T_SCMS_AnnouncementEntity;
CREATE TABLE T_SCMS_AnnouncementEntity (FENTRYID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FTYPE VARCHAR(60), FORGID BIGINT,
  FDistrDate DATETIME);
INSERT INTO T_SCMS_AnnouncementEntity VALUES (1, 1, 'JALMEREN_Announcement', 1, '2024-03-01'),
  (2, 1, 'JALMEREN_Announcement', 3, '2024-03-02');
DROP TABLE IF EXISTS T_SCMS_Announcement_L;
CREATE TABLE T_SCMS_Announcement_L (FPKID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FTITLE VARCHAR(80));
INSERT INTO T_SCMS_Announcement_L VALUES (1, 1, 'Spring menu');

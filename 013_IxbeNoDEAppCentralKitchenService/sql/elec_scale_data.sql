-- Electronic scale records (JALMEREN_ElectronicScaleData) whose bills were made (execute status 1);
-- un-auditing one (ElecScaleDataUnAudit) sets it back to 0.
DROP TABLE IF EXISTS T_TALNOVEL_ElecScaleData;
CREATE TABLE T_TALNOVEL_ElecScaleData (FID BIGINT NOT NULL PRIMARY KEY, FBILLNO VARCHAR(30), FEXECUTESTATUS CHAR(1));
INSERT INTO T_TALNOVEL_ElecScaleData VALUES (1, 'DZC0001', '1'), (2, 'DZC0002', '1');

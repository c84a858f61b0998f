-- Sample data for trying the update server manager by hand (start.sh does not load it):
--   mysql -h127.0.0.1 -uixbeno -pixbeno ixbeno_update < 112_IxbeNoDEUpdateServerManage/sample-data.sql
-- Shops normally come from the group's organisations, program versions and logs from the shops'
-- update clients.
DELETE FROM sys_shop;
INSERT INTO sys_shop(shopId, shopNumber, shopName, enableStatus) VALUES
 (101, 'MD001', '广东一店', '1'), (102, 'MD002', '广东二店', '1'), (103, 'MD003', '深圳东门店', '1'),
 (104, 'MD004', '深圳南山店', '0'), (105, 'MD005', '北京国贸店', '1'), (106, 'MD006', '上海徐汇店', '0');
DELETE FROM sys_patchprogramversion;
INSERT INTO sys_patchprogramversion(shopId, hostIP, hostMAC, hostName, patch_appid, patchVersion, fileVersion, upgrade_time) VALUES
 (101, '192.168.1.10', '00-1A-2B-3C-4D-01', 'POS-101-1', 1, 'P20261001', 'a1b2c3d4e5f60718293a4b5c6d7e8f90', '2026-10-03 09:00:00'),
 (101, '192.168.1.10', '00-1A-2B-3C-4D-01', 'POS-101-1', 1, 'P20261015', 'b1b2c3d4e5f60718293a4b5c6d7e8f90', '2026-10-16 09:00:00'),
 (101, '192.168.1.11', '00-1A-2B-3C-4D-02', 'BACK-101', 2, 'P20261015', 'c1b2c3d4e5f60718293a4b5c6d7e8f90', '2026-10-16 09:30:00'),
 (102, '192.168.2.10', '00-1A-2B-3C-4E-01', 'POS-102-1', 1, 'P20261001', 'a1b2c3d4e5f60718293a4b5c6d7e8f90', '2026-10-04 10:00:00'),
 (103, '192.168.3.10', '00-1A-2B-3C-4F-01', 'KDS-103', 3, 'P20261120', 'd1b2c3d4e5f60718293a4b5c6d7e8f90', '2026-11-21 08:00:00');
DELETE FROM sys_shoppatchver;
INSERT INTO sys_shoppatchver(shopId, shopName, patch_no, implement_time) VALUES
 (101, '广东一店', 'P20261015', '2026-10-15 18:00:00'), (102, '广东二店', 'P20261001', '2026-10-01 18:00:00'),
 (103, '深圳东门店', 'P20261120', '2026-11-20 18:00:00');

-- Tables the mobile user/department mapping service (UserDeptMapService) reads: the mapping
-- settings (whether the mobile user is a shop department, audit and forbid status) and the
-- organisations each user is assigned to.
CREATE TABLE IF NOT EXISTS T_MOB_UserDeptMap (FID BIGINT NOT NULL PRIMARY KEY, FIsDeptShop CHAR(1), FDOCUMENTSTATUS CHAR(1), FFORBIDSTATUS CHAR(1));
CREATE TABLE IF NOT EXISTS T_SEC_USERORG (FENTITYID BIGINT NOT NULL PRIMARY KEY, FUSERID BIGINT, FORGID BIGINT);

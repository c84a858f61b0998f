-- Materials 1 and 2 (BD_MATERIAL), material 1 stands in a food cost card (t_TALNOVEL_MaterialList),
-- so the material disable's validator (Material.materialForbidValidator) refuses it and passes 2.
DROP TABLE IF EXISTS T_TALNOVEL_MATERIALLIST;
CREATE TABLE T_TALNOVEL_MATERIALLIST (FENTRYID bigint NOT NULL PRIMARY KEY, FID bigint, FMATERIALID bigint);
INSERT INTO T_TALNOVEL_MATERIALLIST VALUES (1, 100, 1);

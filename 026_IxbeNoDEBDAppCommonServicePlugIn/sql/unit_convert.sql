-- Fixed unit conversions (T_BD_UNITCONVERTRATE) the material submit's unit check (Material.Validator.UnitValidator)
-- asks for: a box (unit 2) is 12 pieces (unit 1) for every material, a bag (unit 3) has no conversion.
DROP TABLE IF EXISTS T_BD_UNITCONVERTRATE;
CREATE TABLE T_BD_UNITCONVERTRATE (FID bigint NOT NULL PRIMARY KEY, FMATERIALID bigint, FCURRENTUNITID bigint, FDESTUNITID bigint,
  FCONVERTNUMERATOR decimal(23,10), FCONVERTDENOMINATOR decimal(23,10));
INSERT INTO T_BD_UNITCONVERTRATE VALUES (1, 0, 2, 1, 12, 1);

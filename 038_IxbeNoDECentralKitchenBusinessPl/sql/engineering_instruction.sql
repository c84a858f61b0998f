-- A work instruction (CK_EngineeringInstruction) of type 1 (pictures) for EngineeringInstructionEdit.
DROP TABLE IF EXISTS T_CK_ENGInstruction;
CREATE TABLE T_CK_ENGInstruction (FID BIGINT NOT NULL PRIMARY KEY, FINSTRUCTIONTYPE INT);
INSERT INTO T_CK_ENGInstruction (FID, FINSTRUCTIONTYPE) VALUES (1, 1);

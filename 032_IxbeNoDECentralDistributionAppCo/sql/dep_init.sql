-- Department start-up settings of the central distribution (T_SCMS_DepInit): the departments each
-- organisation started using the distribution with, and when.
CREATE TABLE IF NOT EXISTS T_SCMS_DepInit (FID INT AUTO_INCREMENT PRIMARY KEY, FSeq INT, FOrgId INT,
  FDepId INT, FStartDate VARCHAR(30), FDataType VARCHAR(10));
DELETE FROM T_SCMS_DepInit;
INSERT INTO T_SCMS_DepInit (FSeq, FOrgId, FDepId, FStartDate, FDataType) VALUES
  (1, 1, 11, '2024-03-01', '2'), (2, 1, 12, '2024-03-01', '2'), (3, 2, 21, '2024-04-01', '2');

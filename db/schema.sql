-- Tables that RewardEditPromo.aspx reads and writes, and the sample rows it is used with.
DROP TABLE IF EXISTS rewardpointproductsetting, rewardpointsetting, rewardpointbaseon, products, productdept, productgroup;

CREATE TABLE rewardpointbaseon (
  BaseOnID INT PRIMARY KEY,
  Description VARCHAR(100) NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE rewardpointsetting (
  RewardSettingID INT AUTO_INCREMENT PRIMARY KEY,
  RewardName VARCHAR(200) NOT NULL,
  Description VARCHAR(500),
  CalculateIncludeServiceCharge TINYINT NOT NULL DEFAULT 0,
  PointBaseOn INT NOT NULL,
  StartPointTime DATETIME NOT NULL,
  EndPointTime DATETIME NULL,
  Activated TINYINT NOT NULL DEFAULT 1,
  CalculatePrice DECIMAL(18,2) NOT NULL DEFAULT 0,
  PerPoint DECIMAL(18,2) NOT NULL DEFAULT 0,
  StartPriceForCalculatePoint DECIMAL(18,2) NOT NULL DEFAULT 0,
  IsPointRoundingUp TINYINT NOT NULL DEFAULT 0,
  Deleted TINYINT NOT NULL DEFAULT 0,
  UpdateBy INT,
  UpdateDate DATETIME
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE productgroup (
  ProductGroupID INT PRIMARY KEY,
  ProductGroupName VARCHAR(100) NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE productdept (
  ProductDeptID INT PRIMARY KEY,
  ProductGroupID INT NOT NULL,
  ProductDeptName VARCHAR(100) NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE products (
  ProductID INT PRIMARY KEY,
  ProductCode VARCHAR(50) NOT NULL,
  ProductName VARCHAR(200) NOT NULL,
  ProductDeptID INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE rewardpointproductsetting (
  RewardSettingID INT NOT NULL,
  ProductID INT NOT NULL,
  PRIMARY KEY (RewardSettingID, ProductID)
) DEFAULT CHARSET=utf8mb4;

INSERT INTO rewardpointbaseon VALUES (1, 'Bill total'), (2, 'Product price');
INSERT INTO productgroup VALUES (1, 'Drinks'), (2, 'Food');
INSERT INTO productdept VALUES (1, 1, 'Coffee'), (2, 2, 'Bakery');
INSERT INTO products VALUES (1, 'C001', 'Espresso', 1), (2, 'C002', 'Latte', 1), (3, 'B001', 'Croissant', 2), (4, 'B002', 'Muffin', 2);
INSERT INTO rewardpointsetting (RewardSettingID, RewardName, Description, PointBaseOn, StartPointTime, EndPointTime, Activated,
  CalculatePrice, PerPoint, StartPriceForCalculatePoint, IsPointRoundingUp) VALUES
  (1, 'Coffee Month', 'Points on coffee and bakery', 2, '2026-01-05', '2026-02-28', 1, 100, 1, 50, 1),
  (2, 'Member Points', NULL, 1, '2026-03-01', NULL, 0, 25, 2, 0, 0);
INSERT INTO rewardpointproductsetting VALUES (1, 1), (1, 2), (1, 3), (2, 2), (2, 4);

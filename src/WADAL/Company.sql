CREATE TABLE IF NOT EXISTS Company (
  CompanyID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  CompanyName VARCHAR(200) NOT NULL,
  Description TEXT,
  GoalDescription TEXT,
  RewardDescription TEXT,
  Weibo VARCHAR(200),
  Status VARCHAR(20),
  Recommended TINYINT(1) NOT NULL DEFAULT 0,
  LogoPhoto VARCHAR(300),
  BannerPhoto VARCHAR(300),
  BackGround VARCHAR(300),
  ADPhoto VARCHAR(300),
  SquareLogoPhoto VARCHAR(300)
) DEFAULT CHARSET=utf8mb4;

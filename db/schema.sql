-- The play log SavePlayerDataModule writes at game over (src/SavePlayerDataModule.cs, GameOut).
CREATE TABLE IF NOT EXISTS SaveUserData (
  name VARCHAR(64),
  playdata TEXT,
  ip VARCHAR(64),
  gender VARCHAR(16),
  score INT
);

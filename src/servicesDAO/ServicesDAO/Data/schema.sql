-- Esquema de ServicesDAO para MariaDB: una tabla por modelo de ModelRegistry.
CREATE TABLE IF NOT EXISTS region (
    id INT AUTO_INCREMENT PRIMARY KEY,
    region_name VARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS periodicity (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS exposition_category (
    id INT AUTO_INCREMENT PRIMARY KEY,
    exposition_category_name VARCHAR(255) NOT NULL
);

CREATE TABLE IF NOT EXISTS status_type (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(255) NOT NULL,
    active BOOLEAN NOT NULL DEFAULT TRUE
);

-- The tables Escales reads: price types, products with their PLU codes, and each product's price
-- per price type. Runs on SQL Server and on the stand-in in stubs/SqlServer.
CREATE SCHEMA book;
GO
CREATE TABLE book.Prices (
    id INT NOT NULL PRIMARY KEY,
    name NVARCHAR(100) NOT NULL
);
CREATE TABLE book.Products (
    id INT NOT NULL PRIMARY KEY,
    plu_code INT NOT NULL DEFAULT 0,
    name NVARCHAR(200) NOT NULL,
    term INT NULL
);
CREATE TABLE book.ProductPrices (
    product_id INT NOT NULL,
    price_id INT NOT NULL,
    manual_val DECIMAL(18, 2) NULL,
    PRIMARY KEY (product_id, price_id)
);
GO

create table [Table_1] (companyname nvarchar(50), companyrate nvarchar(50), Invoice nvarchar(50), services nvarchar(50));
insert into [Table_1] values ('Acme', '120', 'INV-1001', 'Design');
insert into [Table_1] values ('Acme', '120', 'INV-1001', 'Hosting');
insert into [Table_1] values ('Acme', '120', 'INV-1002', 'Support');
insert into [Table_1] values ('Globex', '95', 'INV-2001', 'Consulting');

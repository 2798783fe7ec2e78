-- Datos del servidor Kactus de prueba (stand-in): se cargan en memoria al arrancar.
create table usuarios(usuario text primary key, clave text);
insert into usuarios values('admin', 'admin123');
insert into usuarios values('consulta', 'kactus');

create table empleados(cod_empl integer primary key, nombre text, cargo text, salario real);
insert into empleados values(1, 'Ana Gómez', 'Analista', 3200000);
insert into empleados values(2, 'Luis Pérez', 'Contador', 2800000);
insert into empleados values(3, 'Marta Ruiz', 'Gerente', 6500000);

create table programas(cod_prog text primary key, path text);
insert into programas values('NMNOMINA', 'C:\Kactus\Nomina\NmNomina.exe');
insert into programas values('NMEMPLEA', 'C:\Kactus\Nomina\NmEmplea.exe');

create table salidas(cod_prog text, usuario text, empresa text, fecha text);
create table rmt(datos text, usuario text, empresa text);

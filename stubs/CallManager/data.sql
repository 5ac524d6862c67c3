-- The call manager stand-in's database: a small cluster, loaded at its start. Phones point at the
-- IP phone stand-in (127.0.0.2).
create table callmanager (pkid text primary key, name text);
create table devicepool (pkid text primary key, name text, fkregion text);
create table location (pkid text primary key, name text);
create table callingsearchspace (pkid text primary key, name text, description text);
create table routepartition (pkid text primary key, name text, description text);
create table device (pkid text primary key, name text, description text, tkmodel int, tkclass int, ctiid int,
  fkcallingsearchspace text, fkdevicepool text, fklocation text, ikdevice_defaultprofile text,
  ipaddress text, status text, node text, resets int default 0, lastreset text);
create table numplan (pkid text primary key, fkroutepartition text, dnorpattern text, description text, extid int);
create table devicenumplanmap (pkid text primary key, fkdevice text, fknumplan text, numplanindex int, ctiid int,
  ringsetting int, display text, label text);
create table extensionmobilitydynamic (pkid text primary key, fkdevice text, fkdevice_currentloginprofile text, logintime int);
-- The phone models, by the type names a CME reports.
create table ephonetype (tkmodel int primary key, name text);

insert into ephonetype values (7, 'CP-7960'), (30006, 'CP-7970'), (30016, 'SOFTPHONE_SE_M');
insert into callmanager values ('7a8d3f4e-0c1b-4b0e-9a57-3c2d1e0f9a01', 'cm1');
insert into devicepool values ('1f0e2d3c-4b5a-4968-8776-a5b4c3d2e101', 'Default', 'c0ffee00-0000-4000-8000-000000000001');
insert into devicepool values ('1f0e2d3c-4b5a-4968-8776-a5b4c3d2e102', 'Lobby', 'c0ffee00-0000-4000-8000-000000000001');
insert into location values ('2a1b0c9d-8e7f-4a6b-b5c4-d3e2f1a0b201', 'Hub_None');
insert into callingsearchspace values ('3b2c1d0e-9f8a-4b7c-86d5-e4f3a2b1c301', 'Internal', 'Internal calls');
insert into routepartition values ('4c3d2e1f-0a9b-4c8d-97e6-f5a4b3c2d401', 'Internal_PT', 'Internal numbers');
insert into device values ('a1000000-0000-4000-8000-000000000001', 'SEP001122334455', 'Reception', 7, 1, 1,
  '3b2c1d0e-9f8a-4b7c-86d5-e4f3a2b1c301', '1f0e2d3c-4b5a-4968-8776-a5b4c3d2e101', '2a1b0c9d-8e7f-4a6b-b5c4-d3e2f1a0b201', null,
  '127.0.0.2', 'Registered', 'cm1', 0, null);
insert into device values ('b2000000-0000-4000-8000-000000000002', 'SEPAABBCCDDEEFF', 'Lobby', 30006, 1, 2,
  '3b2c1d0e-9f8a-4b7c-86d5-e4f3a2b1c301', '1f0e2d3c-4b5a-4968-8776-a5b4c3d2e102', '2a1b0c9d-8e7f-4a6b-b5c4-d3e2f1a0b201', null,
  '127.0.0.2', 'Registered', 'cm1', 0, null);
insert into device values ('c3000000-0000-4000-8000-000000000003', 'CIPCOPERATOR', 'Operator softphone', 30016, 1, 3,
  '3b2c1d0e-9f8a-4b7c-86d5-e4f3a2b1c301', '1f0e2d3c-4b5a-4968-8776-a5b4c3d2e101', '2a1b0c9d-8e7f-4a6b-b5c4-d3e2f1a0b201', null,
  null, 'UnRegistered', 'cm1', 0, null);
insert into numplan values ('d4000000-0000-4000-8000-000000001001', '4c3d2e1f-0a9b-4c8d-97e6-f5a4b3c2d401', '1001', 'Reception', 1);
insert into numplan values ('d4000000-0000-4000-8000-000000001002', '4c3d2e1f-0a9b-4c8d-97e6-f5a4b3c2d401', '1002', 'Lobby', 2);
insert into numplan values ('d4000000-0000-4000-8000-000000001003', null, '*55', 'Paging', 3);
insert into devicenumplanmap values ('e5000000-0000-4000-8000-000000000001', 'a1000000-0000-4000-8000-000000000001', 'd4000000-0000-4000-8000-000000001001', 1, 11, 0, 'Reception', '1001');
insert into devicenumplanmap values ('f6000000-0000-4000-8000-000000000002', 'b2000000-0000-4000-8000-000000000002', 'd4000000-0000-4000-8000-000000001002', 1, 12, 0, 'Lobby', '1002');
insert into devicenumplanmap values ('e5000000-0000-4000-8000-000000000003', 'a1000000-0000-4000-8000-000000000001', 'd4000000-0000-4000-8000-000000001003', 2, 13, 1, 'Paging', '*55');
insert into extensionmobilitydynamic values ('a7000000-0000-4000-8000-000000000001', 'a1000000-0000-4000-8000-000000000001', 'b8000000-0000-4000-8000-000000000001', 1765600000);

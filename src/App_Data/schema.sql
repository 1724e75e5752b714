-- The site's tables, as DAL's statements name them (written for PostgreSQL).

create table Registration (
    reg_id serial primary key,
    reg_fname varchar(50),
    reg_lname varchar(50),
    reg_age integer,
    reg_uname varchar(50),
    reg_pass varchar(50),
    reg_email varchar(100),
    reg_add varchar(200),
    reg_pin bigint,
    reg_cityid integer,
    reg_cno bigint,
    reg_date varchar(50),
    reg_img varchar(200)
);
create table Emp_Registration (like Registration including all);
create table Emp_Temp (like Registration including all);

create table Admin (admin_unm varchar(50), admin_pass varchar(50));

-- insert into City values (@cnm) fills the first column.
create table City (cityname varchar(50), cityid serial primary key);

create table Area (pin bigint, arnm varchar(50));

create table Connection (
    con_regunm varchar(50),
    con_type varchar(50),
    con_purpose varchar(100),
    con_add varchar(200),
    con_pin bigint,
    con_area varchar(50),
    con_home bigint,
    con_mobile bigint,
    con_flore varchar(50),
    con_area_sq varchar(50),
    con_poi varchar(200),
    con_por varchar(200),
    con_date varchar(50),
    con_ono varchar(50),
    con_status varchar(50),
    app_add varchar(200),
    app_cityid bigint,
    app_email varchar(100),
    app_home bigint,
    app_mobile bigint
);

create table Complaint (
    cmp_regunm varchar(50),
    cmp_cat varchar(50),
    cmp_des varchar(500),
    cmp_add varchar(200),
    cmp_pin bigint,
    cmp_area varchar(50),
    cmp_home bigint,
    cmp_mobile bigint,
    cmp_date varchar(50),
    cmp_ono varchar(50),
    cmp_status varchar(50),
    app_add varchar(200),
    app_cityid bigint,
    app_email varchar(100),
    app_home bigint,
    app_mobile bigint
);

create table Verification (
    emp_unm varchar(50),
    app_unm varchar(50),
    ver_ser varchar(50),
    ver_type varchar(50),
    ver_ono varchar(50),
    ver_status varchar(50),
    ver_doc varchar(200),
    ver_startdate varchar(50)
);

create table StatusVer (status varchar(50));

-- insert into Feedback values (...) fills the first columns.
create table Feedback (fnm varchar(50), femail varchar(100), fcmt varchar(500), fid serial primary key);
create table Emp_Feedback (fnm varchar(50), femail varchar(100), fcmt varchar(500), fid serial primary key);

create table Timer (Emp_unm varchar(50), Tim_info varchar(100), Tim_ono varchar(50), Last_timer bigint);

insert into Admin values ('admin', 'admin');
insert into StatusVer values ('Pending'), ('Verified'), ('Rejected'), ('Completed');

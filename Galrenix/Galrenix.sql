-- Galrenix's database: the tables and columns that cBD's callers name.
-- Flags are integers (1 = yes); dates are text as the code writes them (yyyyMMdd).

CREATE TABLE IF NOT EXISTS Configuracoes (
    cfgParametro    VARCHAR(50) PRIMARY KEY,
    cfgValor        VARCHAR(255)
);

CREATE TABLE IF NOT EXISTS Operador (
    oprCodigo       VARCHAR(20) PRIMARY KEY,
    oprNome         VARCHAR(50),
    oprSenha        VARCHAR(20),
    oprPodeEMP      INTEGER,
    oprPodePES      INTEGER,
    oprPodeREP      INTEGER,
    oprPodeEnviar   INTEGER,
    oprPodeReceber  INTEGER,
    oprPodeOPR      INTEGER,
    oprPodeCFG      INTEGER
);

CREATE TABLE IF NOT EXISTS Pessoas (
    pesPIS          VARCHAR(12) PRIMARY KEY,
    pesNome         VARCHAR(52),
    pesCracha       VARCHAR(20),
    pesPossuiBio    INTEGER
);

CREATE TABLE IF NOT EXISTS Templates (
    pesPIS          VARCHAR(12),
    tptIndice       INTEGER,
    tptTemplate     BYTEA,
    tptImagem       BYTEA,
    tptTipoBio      INTEGER
);

CREATE TABLE IF NOT EXISTS REP (
    repNumero           INTEGER PRIMARY KEY,
    repDescricao        VARCHAR(50),
    repHabilitado       INTEGER,
    repIP               VARCHAR(15),
    repPorta            INTEGER,
    repMascara          VARCHAR(15),
    repRoteador         VARCHAR(15),
    repSenha            VARCHAR(10),
    repInicioHrVerao    VARCHAR(8),
    repFimHrVerao       VARCHAR(8)
);

CREATE TABLE IF NOT EXISTS MapeamentoMRP (
    repNumeroSerie  VARCHAR(17),
    mapData         VARCHAR(8),
    mapNSRInicial   INTEGER,
    mapNSRFinal     INTEGER,
    mapCodigo       INTEGER
);

-- The game database: one SQLite file per game (see stubs/SqlServerCe), read whole by new Game(fileName).
-- Plain forms: text for names, Guids (as "xxxxxxxx-xxxx-..."), enum values (by member name, e.g. 'North')
-- and dates; INTEGER 0/1 for flags; REAL for numbers; BLOB for picture and media content.
-- Lists of strings are one text column, one entry per line. Rows load in the order they were inserted.
-- NULL reads as empty text, 0 or false; an empty enum column as the enum's first value.

-- The game's own settings: one row.
CREATE TABLE GameData (
    Title TEXT,
    OpeningMessage TEXT,
    AuthorName TEXT,
    GameVersion TEXT,
    GameInformation TEXT,
    ObjectVersionNumber TEXT,      -- the version the game was made with: Game.CurrentObjectVersionNumber ("a.b.c.d")
    FontName TEXT,                 -- Game.GameFont; no name = the default font
    FontSize REAL,
    FontStyle TEXT,                -- FontStyle names, e.g. 'Bold, Italic'
    bgMusic TEXT,                  -- a Media name
    bHideMainPicDisplay INTEGER,
    bHidePortrait INTEGER,
    bUseInlineImages INTEGER,
    bTurnOffNotifications INTEGER,
    SortOrderCharacters TEXT,      -- Game.SortOrder names
    SortOrderInventory TEXT,
    SortOrderRoomObjects TEXT
);

-- The player: one row.
CREATE TABLE Player (
    Name TEXT,
    Description TEXT,
    PlayerGender TEXT,             -- Player.Gender names
    PlayerPortrait TEXT,           -- Media names
    PlayerLayeredImage TEXT,
    StartingRoom TEXT,             -- Rooms.UniqueID
    bPromptForGender INTEGER,
    bPromptForName INTEGER,
    bEnforceWeight INTEGER,
    dWeightLimit REAL
);

CREATE TABLE Rooms (
    UniqueID TEXT PRIMARY KEY,
    Name TEXT,
    SDesc TEXT,
    Description TEXT,
    RoomPic TEXT,
    LayeredRoomPic TEXT,
    RoomGroup TEXT,                -- Room.Group
    bEnterFirstTime INTEGER,
    bLeaveFirstTime INTEGER
);

-- A room's exits, keyed by the room: at most one row per direction. Every room has the twelve
-- directions North ... Out; a direction without a row is an inactive exit leading nowhere.
CREATE TABLE Exits (
    RoomID TEXT,                   -- Rooms.UniqueID
    Direction TEXT,                -- Exit.Directions names
    bActive INTEGER,
    DestinationRoom TEXT,          -- Rooms.UniqueID, or empty
    PortalObjectName TEXT          -- an item, or '<None>'
);

-- The game's objects. Name and GroupName are also queried by the program (item groups).
CREATE TABLE Items (
    UniqueIdentifier TEXT PRIMARY KEY,
    Name TEXT,
    GroupName TEXT,                -- ItemGroups.Name
    sdesc TEXT,
    description TEXT,
    preposition TEXT,
    dWeight REAL,
    locationtype TEXT,             -- GameObject.LocationType names
    locationname TEXT,             -- room UniqueID, container UniqueIdentifier or Charname
    bVisible INTEGER,
    bImportant INTEGER,
    bCarryable INTEGER,
    bContainer INTEGER,
    bOpenable INTEGER,
    bOpen INTEGER,
    bLocked INTEGER,
    bWorn INTEGER,
    bRead INTEGER,
    bEnterFirstTime INTEGER,
    bLeaveFirstTime INTEGER,
    LayeredZoneLevels TEXT         -- "zone:level" lines
);

-- Groups nest through parent (a group's Name, or empty at the top).
CREATE TABLE ItemGroups (
    Name TEXT,
    parent TEXT
);

CREATE TABLE Characters (
    Charname TEXT PRIMARY KEY,
    CharnameOverride TEXT,
    Description TEXT,
    CurrentRoom TEXT,              -- Rooms.UniqueID
    CharGender TEXT,               -- Player.Gender names
    CharPortrait TEXT,
    bAllowInventoryInteraction INTEGER,
    bEnterFirstTime INTEGER,
    bLeaveFirstTime INTEGER
);

CREATE TABLE Variables (
    varname TEXT PRIMARY KEY,
    vartype TEXT,                  -- GameVariable.VarType names
    sString TEXT,
    dNumType REAL,
    dtDateTime TEXT,               -- a date in the en-US form, e.g. '1/2/2000 10:30:00 AM'
    dMin TEXT,
    dMax TEXT,
    bEnforceRestrictions INTEGER
);

-- Array variables' elements, keyed by the variable: element RowIndex of a 1-D array (ColIndex NULL;
-- read as a number, a date or text as the variable's type says), or text element ColIndex of row
-- RowIndex of a 2-D array.
CREATE TABLE VariableArray (
    varname TEXT,
    RowIndex INTEGER,
    ColIndex INTEGER,
    Value TEXT
);

CREATE TABLE Timers (
    Name TEXT PRIMARY KEY,
    TType TEXT,                    -- Timer.TimerType names
    Active INTEGER,
    Restart INTEGER,
    LiveTimer INTEGER,
    Length INTEGER,
    TurnNumber INTEGER,
    TimerSeconds INTEGER
);

CREATE TABLE StatusBarItems (
    Name TEXT PRIMARY KEY,
    Text TEXT,
    Width INTEGER,                 -- 0 = sized to its text
    bVisisble INTEGER
);

-- Pictures and other media (sound, video). Name is the file name, whose extension tells the kind;
-- Name and GroupName are also queried by the program (media groups).
CREATE TABLE Media (
    Name TEXT PRIMARY KEY,
    GroupName TEXT,                -- MediaGroups.Name
    FileData BLOB,                 -- the file's bytes
    LayeredImages TEXT             -- Media names drawn over this picture, in order, one per line
);

CREATE TABLE MediaGroups (
    Name TEXT,
    parent TEXT
);

-- Custom properties of rooms, items, characters, the player, timers and variables.
CREATE TABLE CustomProperties (
    OwnerType TEXT,                -- 'Room', 'Item', 'Character', 'Player', 'Timer' or 'Variable'
    OwnerName TEXT,                -- the owner's UniqueID / UniqueIdentifier / Charname / Name / varname; empty for the player
    Name TEXT,
    Value TEXT
);

-- Actions of rooms, items, characters, the player and timers.
CREATE TABLE Actions (
    ID INTEGER PRIMARY KEY,
    OwnerType TEXT,                -- 'Room', 'Item', 'Character', 'Player' or 'Timer'
    OwnerName TEXT,                -- as in CustomProperties
    name TEXT,                     -- '<<On ...>>' names are event actions
    actionparent TEXT,             -- the parent menu entry's name, or 'None'
    overridename TEXT,
    bActive INTEGER,
    bConditionFailOnFirst INTEGER,
    InputType TEXT,                -- Action.ActionInputType names
    CustomChoiceTitle TEXT,
    CustomChoices TEXT             -- one choice per line
);

-- Conditions and commands nest: an action holds Conditions, PassCommands and FailCommands; a
-- condition holds Checks, PassCommands and FailCommands, whose entries are commands or further
-- conditions. Each condition and command row names the action it belongs to (ActionID) and the list
-- it stands in: ParentID NULL = one of the action's own lists, else the Conditions.ID whose list
-- holds it; Branch = 'Conditions' (the action's conditions), 'Pass' or 'Fail'. Within one list,
-- entries are ordered by Position, which counts across both tables.
CREATE TABLE Conditions (
    ID INTEGER PRIMARY KEY,
    ActionID INTEGER,
    ParentID INTEGER,
    Branch TEXT,
    Position INTEGER,
    conditionname TEXT
);

-- A condition's checks, in order.
CREATE TABLE Checks (
    ConditionID INTEGER,
    CondType TEXT,                 -- Condition.ConditionType names
    CkType TEXT,                   -- CheckType names: how this check joins the ones before it
    ConditionStep2 TEXT,
    ConditionStep3 TEXT,
    ConditionStep4 TEXT
);

CREATE TABLE Commands (
    ID INTEGER PRIMARY KEY,
    ActionID INTEGER,
    ParentID INTEGER,
    Branch TEXT,
    Position INTEGER,
    cmdtype TEXT,                  -- Command.CommandType names
    CommandText TEXT,
    CommandPart2 TEXT,
    CommandPart3 TEXT,
    CommandPart4 TEXT,
    CustomChoices TEXT             -- one choice per line
);

-- Enhanced (picture) input settings of an action, a command or a picture.
CREATE TABLE EnhInputData (
    OwnerType TEXT,                -- 'Action', 'Command' or 'Media'
    OwnerName TEXT,                -- Actions.ID, Commands.ID or Media.Name
    bUseEnhancedGraphics INTEGER,
    bAllowCancel INTEGER,
    NewImage TEXT,
    TextFontName TEXT,
    TextFontSize REAL,
    TextFontStyle TEXT,
    TextColor INTEGER,             -- ARGB; 0 = unset
    BackgroundColor INTEGER
);

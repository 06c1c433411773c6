namespace WindLDR.Globals.Enums
{
    /// <summary>
    /// Data type of an address that the function area settings reserve. -1 (NULL) is "not given".
    /// </summary>
    public enum EnumDataTypes
    {
        NULL = -1,
        BIT,
        WORD,
        BIT_ADDRESS,
        BYTE_ADDRESS,
        WORD_ADDRESS,
        DOUBLE_WORD
    }

    /// <summary>
    /// Operand kinds of the PLC's address space.
    /// </summary>
    public enum EnumOperandTypes
    {
        IOInput,
        IOOutput,
        TEXT,
        DATA_REGISTER
    }

    /// <summary>
    /// The PLC models the program knows. The display names are in GlobalFunctions.
    /// </summary>
    public enum EnumPLCTypes
    {
        OpenNet,
        FC6A_C16,
        FC6A_C40_CAN,
        FC6A_D32,
        FT1A_12_VF,
        FT1A_40,
        FT1A_Touch,
        FT2A_Touch,
        FT1J_Touch,
        HG2G_V,
        HG5G_V
    }

    /// <summary>
    /// Mode of the ladder editor. EditorMode and Ladder are the names the host interfaces use for
    /// the program (input) mode.
    /// </summary>
    public enum EnumEditorMode
    {
        Unknown,
        PROGRAM,
        EditorMode = PROGRAM,
        Ladder = PROGRAM,
        SimulatorMode,
        CLIPBOARD,
        CLIPBOARD_EDITOR
    }

    /// <summary>
    /// The program that started this one. The start arguments name a host one way and the
    /// start-up code another, so each host has two names.
    /// </summary>
    public enum TALVINIAApplications
    {
        None,
        WCFClient,
        WINDLDR = WCFClient,
        AOU,
        TE,
        NV2 = TE,
        FPWINPcom,
        NV4 = FPWINPcom,
        WNV4 = FPWINPcom,
        Touch,
        NV4_FT2J = Touch,
        AttachedNV4 = Touch,
        FT1J,
        NV4_FT1J = FT1J,
        AttachedNV4standalone = FT1J,
        SUB,
        WorkCradle = SUB,
        NV4Simulator,
        AssociatedFB = NV4Simulator
    }

    public enum ErrorType
    {
        Error,
        Critical,
        ApplicationException,
        APPLICATION,
        EXCEPTION
    }

    /// <summary>
    /// Program type of FT1A models; StandardProgram is the function block diagram.
    /// </summary>
    public enum FT1AProgramType
    {
        LADDER_EDITOR,
        LimitedProgram,
        StandardProgram
    }

    public enum Languages
    {
        EN_US,
        JA_JP,
        DE_DE,
        ES_ES,
        ZH_CH
    }

    public enum ProjectState
    {
        PROJECT_OPENING_SIMULATION_TURNOFF,
        PROJECT_OPENING_SIMULATION_TURNON
    }

    public enum EnumMnemonicsAddressUnit
    {
        Word,
        Byte
    }

    public enum EnumModuleType
    {
        FC6A_A8MR,
        FC6A_D8TR
    }

    public enum Toolbars
    {
    }
}

namespace AUDCommonCE.Enums
{

    /// <summary>
    /// Values are not grouped by type: InsertBoth (15) and the HF and extra speaker channels were
    /// added after Off. Some mappings do not handle InsertBoth.
    /// </summary>
    public enum OutputChannel
    {
        Undefined = -1,
        Right = 0, Left = 1,
        Bone_Right = 2, Bone_Left = 3,
        FF1 = 4, FF2 = 5,
        InsertRight = 6, InsertLeft = 7,
        Insert_Mask = 8,
        Off = 9, Both = 10, Bone = 11, AudiometricHeadPhones = 12,
        HF_HLS_Sockets = 13, FF = 14, InsertBoth = 15,
        HF_Left = 16, HF_Right=17,
        FF3 = 18,
        FF4 = 19,

        // The names of the remote test logic and its routing tables. None and NotAssigned are
        // Off; the phone, insert and forehead bone outputs are the ones above.
        None = Off, NotAssigned = Off,
        PhoneRight = Right, PhoneLeft = Left,
        InsertPairRight = InsertRight, InsertPairLeft = InsertLeft,
        BoneForehead = Bone,
        MonauralRight = 20, MonauralLeft = 21,
        BoneMastoid = 22, Bone250 = 23,
        Soundfield1 = 24, Soundfield2 = 25,
        SoundfieldRight = 26, SoundfieldLeft = 27,
        SoundfieldDirectRight = 28, SoundfieldDirectLeft = 29,
        SpeakerFront = 30, SpeakerRight = 31, SpeakerLeft = 32, SpeakerRear = 33,
        // The lettered outputs of the instrument's output sockets.
        A = 34, B = 35, C = 36, D = 37, E = 38, F = 39, G = 40, H = 41,
        L = 42, O = 43, Q = 44, R = 45, S = 46, T = 47
    }

}

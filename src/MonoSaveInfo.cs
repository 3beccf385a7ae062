/*
 * Groups one save entry's fields; a default instance has null strings, zero numbers and mHasData
 * false.
 */
#pragma warning disable 0169

public struct MonoSaveInfo
{
    public string mName;
    public ulong mId;
    public ulong mTimePlayed;
    public string mDate;
    public string mTime;
    public ulong mScore;
    public string mScene;
    public bool mHasData;
}

#pragma warning restore 0169

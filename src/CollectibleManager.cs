/*
 * Counts collected signiflyers and records, per save, which ones are still in the level. Each
 * signiflyer calls SigniflyerRegister; SigniflyerCollected updates the count, the ID's entry and
 * the achievements. GameDumpSave writes every entry, and GameDumpRead uses the saved entries to
 * delete signiflyers already collected. Registrations that come after the read are blocked through
 * disallowedsigniflyers, and earlier ones are deleted directly. The running count starts from the
 * save's score.
 */
using System;
using System.Collections.Generic;
public class CollectibleManager : KL_Script
{
    private List<Signiflyer> signiflyers = new List<Signiflyer>();
    private List<int> disallowedsigniflyers = new List<int>();
    /// <summary>
    /// Maps signiflyer ID to 1 while it is in the level and 0 once it is collected or deleted.
    /// Because the dictionary is sorted, GameDumpSave writes the entries in ascending ID order.
    /// </summary>
    SortedDictionary<int, int> signiflyersExistance = new SortedDictionary<int, int>();
    public static int signiflyerCount;
    int charlesCount;

    public override void Startup(IntPtr parent)
    {
        Parent = parent;

        // The count is seeded from the save's score, and SigniflyerCollected raises both by one,
        // so the two stay in step.
        signiflyerCount = (int)GetSaveInfo(GetCurrentSave()).mScore;
        KL_Info("sig count = " + signiflyerCount.ToString());
    }

    public override void Update(float dt)
    {
    }

    public void SigniflyerRegister(Signiflyer signiflyer)
    {

        // Both branches use SortedDictionary.Add, which throws if the same ID registers twice.
        if (!disallowedsigniflyers.Contains(signiflyer.ID))
        {
            signiflyersExistance.Add(signiflyer.ID, 1);
            signiflyers.Add(signiflyer);
        }
        else
        {
            signiflyersExistance.Add(signiflyer.ID, 0);
            DeleteEntity(signiflyer.Parent);
        }
    }

    public void SigniflyerCollected(Signiflyer signiflyer)
    {
        SaveIncScore();
        signiflyerCount++;
        // The indexer sets the entry, so an ID that never registered is inserted here instead of
        // throwing.
        signiflyersExistance[signiflyer.ID] = 0;
        KL_Info("Signiflyer" + signiflyer.ID.ToString() + "collected, you now have: " + signiflyerCount.ToString());
        if (signiflyer.ID == 0)
        {
            AchievmentSet("Here_to_guide");
        }
        AchievmentSetStat("Num_Signifliers", signiflyerCount);
        // An equality test, so the achievement fires only on the collection that brings the count
        // to exactly 50.
        if (signiflyerCount == 50)
        {
            AchievmentSet("Committed");
        }
    }

    public void CharlesCollected()
    {
        charlesCount++;
        KL_Info("Charles collected, you now have: " + charlesCount.ToString());
    }

    public override void Exit()
    {
        // Called when the script is being destroyed
    }

    public void GameDumpSave(IntPtr writeFile)
    {
        SaveAddInt(writeFile, "Size", signiflyersExistance.Count);
        foreach (KeyValuePair<int, int> entry in signiflyersExistance)
        {
            SaveAddInt(writeFile, entry.Key.ToString(), entry.Value);
        }

    }
    public void GameDumpReadGlobal(IntPtr readFile)
    {
    }
    public void GameDumpSaveGlobal(IntPtr writeFile)
    {
    }

    public void GameDumpRead(IntPtr readFile)
    {

        if (DeserializeContains(readFile, "Size"))
        {
            int count = DeserializeInt(readFile, "Size");
            // Reads the keys "0" through Size-1, which assumes the saved IDs run from 0 with no
            // gaps. For example, Size 3 reads the keys "0", "1" and "2".
            for (int i = 0; i < count; i++)
            {
                if (DeserializeInt(readFile, i.ToString()) == 0)
                {
                    disallowedsigniflyers.Add(i);
                    // Deletes signiflyers already registered and marks them collected, while later
                    // registrations are blocked through the disallowed list.
                    for (int j = 0; j < signiflyers.Count; j++)
                    {
                        if (signiflyers[j].ID == i)
                        {
                            signiflyersExistance[i] = 0;
                            DeleteEntity(signiflyers[j].Parent);
                        }
                    }
                }
            }
        }
    }
}

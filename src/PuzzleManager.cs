/*
 * Keeps the player's puzzle progress in memory (unlocked puzzle IDs and owned puzzles with their
 * piece bits) and copies it between these lists and the puzzle section of the common save data.
 * Init fills the lists from the save data, and Save writes them back into it. Puzzle definitions
 * come from the serialized master table, and current event IDs come from the event controller.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleManager : MonoBehaviour
{
    #region Field
    [SerializeField] private PuzzleParam m_masterData;

    /// <summary>解放済みのパズルのID</summary>
    private List<int> m_unlockPuzzles = new List<int>();
    /// <summary>所持しているパズルのリスト</summary>
    private List<PuzzleData> m_puzzleList = new List<PuzzleData>();
    #endregion

    #region Getter/Setter
    /// <summary>
    /// Returns the live list rather than a copy, so changes made by callers are what Save later
    /// writes.
    /// </summary>
    public List<int> GetUnlockedPuzzle()
    {
        return m_unlockPuzzles;
    }

    /// <summary>
    /// Returns null when the event controller has no puzzle event model.
    /// </summary>
    public List<int> GetCurrentEventIDs()
    {
        PuzzleEventModel model = EventController.sInstance.GetPuzzleEvent();
        if (model != null)
        {
            return model.nowEventIDs;
        }

        return null;
    }

    /// <summary>
    /// Scans the master table in order and returns the first entry with a matching id, or null when
    /// none matches.
    /// </summary>
    public PuzzleParam.Param GetPuzzleData(int id)
    {
        for(int i = 0; i < m_masterData.Params.Length; i++)
        {
            if(m_masterData.Params[i].id == id)
            {
                return m_masterData.Params[i];
            }
        }

        return null;
    }
    #endregion

    #region Public method
    /// <summary>セーブデータからパズル情報を読み込む</summary>
    public void Init()
    {
        // When the save data has no puzzle section, both lists are left as they were.
        PuzzleDataModel data = SaveDataManager.GetSaveData().m_commonData.puzzleData;

        if(data != null)
        {
            m_puzzleList.Clear();
            foreach (PuzzleDataModel.Data item in data.puzzleList)
            {
                PuzzleData puzzleData = new PuzzleData();
                puzzleData.id = item.id;
                // Pieces are stored as a string in the save model and rebuilt into a Bits here;
                // Save converts them back with ToString.
                puzzleData.pieces = new Bits(item.pieces);
                m_puzzleList.Add(puzzleData);
            }

            m_unlockPuzzles.Clear();
            // Loaded data may have no unlock list, in which case the unlocked list stays empty.
            if (data.unlockPuzzle != null)
            {
                foreach(int id in data.unlockPuzzle)
                {
                    m_unlockPuzzles.Add(id);
                }
            }
        }
    }

    public void Save()
    {
        PuzzleDataModel data = SaveDataManager.GetSaveData().m_commonData.puzzleData;
        if (data == null)
        {
            // A newly created save model also receives the current unlocked IDs.
            data = new PuzzleDataModel();
            SaveDataManager.GetSaveData().m_commonData.puzzleData = data;
            foreach (int id in m_unlockPuzzles)
            {
                data.unlockPuzzle.Add(id);
            }
        }

        // The saved puzzle list is rebuilt from scratch, so puzzles removed from memory are
        // removed from the save too.
        data.puzzleList.Clear();
        foreach(PuzzleData item in m_puzzleList)
        {
            PuzzleDataModel.Data puzzleData = new PuzzleDataModel.Data();
            puzzleData.id = item.id;
            puzzleData.pieces = item.pieces.ToString();
            data.puzzleList.Add(puzzleData);
        }
    }
    #endregion

    /// <summary>
    /// One owned puzzle: its id and a bit set of its pieces.
    /// </summary>
    public class PuzzleData
    {
        public int id;
        public Bits pieces;
    }
}

/*
 * Keeps the ids of running facilities in one shared instance, created on first access, and
 * converts them to and from FacilityBuildModel for saving. Load replaces the whole set with the
 * saved list and drops duplicates. CreateSaveData copies the set out in whatever order it
 * enumerates.
 */
using System.Collections.Generic;
using System.Linq;


public class FacilityBuildController
{
    static FacilityBuildController m_sInstance;
    private HashSet<int> m_IsRunningFacility = new HashSet<int> ();


    public static FacilityBuildController sInstance {
        get {
            if (m_sInstance == null) {
                m_sInstance = new FacilityBuildController ();
            }
            return m_sInstance;
        }
    }

    public void Load (FacilityBuildModel model)
    {
        m_IsRunningFacility = new HashSet<int> (model.isRunningFacility);
    }

    public FacilityBuildModel CreateSaveData ()
    {
        FacilityBuildModel model = new FacilityBuildModel ();
        model.isRunningFacility = m_IsRunningFacility.ToList ();
        return model;
    }


    public void Add (ItemList facility)
    {
        // Adding an id that is already present leaves the set and GetCount unchanged.
        if (!m_IsRunningFacility.Contains ((int)facility)) {
            m_IsRunningFacility.Add ((int)facility);
        }
    }

    public bool IsExist (ItemList facility)
    {
        return m_IsRunningFacility.Contains ((int)facility);
    }

    public int GetCount ()
    {
        return m_IsRunningFacility.Count;
    }
}

/*
 * Tracks which entry of Ids is selected and stores it through EncryptedPlayerPrefs under the
 * prefix plus Key. CurrentId reads the stored value lazily on first access and caches it as an
 * index. After that, the setter and SetCurrentId update both the cache and the stored value.
 */
using System;

[Serializable]
public class ActivationGroup
{
    const string m_activationGroupKey = "ActivationGroup_";
    /// <summary>
    /// -1 means the stored value has not been read yet; any other value is an index into Ids.
    /// </summary>
    int m_currentId = -1;

    public string Key;
    public string[] Ids;

    public string CurrentId
    {
        get
        {
            if (m_currentId == -1)
            {
                var currentId = EncryptedPlayerPrefs.GetString(m_activationGroupKey + Key, string.Empty);
                // An empty stored value, or one no longer found in Ids, falls back to index 0, so
                // Ids must hold at least one entry.
                if (string.IsNullOrEmpty(currentId))
                    m_currentId = 0;
                else
                {
                    for (int i = 0; i < Ids.Length; i++)
                    {
                        if (String.Compare(Ids[i], currentId) == 0)
                        {
                            m_currentId = i;
                            break;
                        }
                    }
                    if (m_currentId == -1)
                        m_currentId = 0;
                }
            }
            return Ids[m_currentId];
        }
        set
        {
            // Values not present in Ids are ignored, leaving the selection unchanged.
            for (int i = 0; i < Ids.Length; i++)
            {
                if (String.Compare(Ids[i], value) == 0)
                {
                    m_currentId = i;
                    EncryptedPlayerPrefs.SetString(m_activationGroupKey + Key, Ids[i], false);
                    break;
                }
            }
        }
    }

    public bool Contains(string id)
    {
        for (int i = 0; i < Ids.Length; i++)
        {
            if (String.Compare(Ids[i], id) == 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool SetCurrentId(string id)
    {
        for (int i = 0; i < Ids.Length; i++)
        {
            if (String.Compare(Ids[i], id) == 0)
            {
                m_currentId = i;
                EncryptedPlayerPrefs.SetString(m_activationGroupKey + Key, Ids[i], true);
                return true;
            }
        }
        EncryptedPlayerPrefs.Save();
        return false;
    }

}

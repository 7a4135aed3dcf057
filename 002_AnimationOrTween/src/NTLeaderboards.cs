/*
 * Keeps a per-name score in EncryptedPlayerPrefs and also reports it through Unity's Social API
 * once the local user has authenticated. Init starts authentication, and ProcessAuthentication
 * stores the result in m_online, which gates reporting. Scores set before authentication succeeds
 * are only saved locally. Storage and the social calls share one key: "Leaderboard" plus the given
 * name.
 */
using UnityEngine;
using System;
using UnitySocial = UnityEngine.SocialPlatforms;

[AddComponentMenu("ElnoTec/System/Leaderboards")]
[NTExposedClass("Leaderboards","Single instance component entering Leaderboard information","DO NOT APPLY as a component use the prefab")]
public class NTLeaderboards : MonoGlobalSingleton<NTLeaderboards>
{

	const string k_leaderboardKey = "Leaderboard";
	bool m_online = false;
	public Action<UnitySocial.IScore[]> ScoresRetrieved;

	protected override void Init()
	{
		Social.localUser.Authenticate(ProcessAuthentication);
	}

    private void ProcessAuthentication(bool success)
    {
        if (success)
        {
            m_online = true;
            Debug.Log("LeaderboardSocial Authenticated, checking achievements");
        }
        else
        {
            m_online = false;
            Debug.Log("LeaderboardSocial Failed to authenticate");
           
        }
    }

	public void LaunchLeaderboardUIForPlatform()
    {
       Social.ShowLeaderboardUI();
    }
	
	public void GetLeaderboardScores(string name)
	{
		// ScoresRetrieved is read at call time, so a handler attached afterwards does not get this
		// load's results.
		Social.LoadScores(k_leaderboardKey + name, ScoresRetrieved);
	}
	
	public int GetPlayerLeaderboardScore(string name)
	{
		return EncryptedPlayerPrefs.GetInt(k_leaderboardKey+name, 0);
	}
	
	public void SetPlayerLeaderboardScore (string name, int score)
	{
		// The score is saved before any network report, so it stays stored offline or when
		// reporting fails. It overwrites the old value, lower or higher.
		EncryptedPlayerPrefs.SetInt(k_leaderboardKey + name, score);
		EncryptedPlayerPrefs.Save();

		if(m_online)
		{
			Social.ReportScore(score, k_leaderboardKey+name, (bool result) => {
				if(result)
				{
					Debug.Log("LeaderboardSocial Successfully reported leaderboard score for Leaderboard"+name);
				}
				else
				{
					Debug.Log("LeaderboardSocial Failed to report leaderboard for Leaderboard"+name);
				}	
			});
		}
	}
}

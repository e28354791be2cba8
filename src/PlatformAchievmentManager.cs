/*
 * Offers achievement calls through a singleton, but every method body is empty apart from
 * SetAchivementInfoStage, which forwards to the empty SetGoogleAchievmentStage, so no call has any
 * effect.
 */
using UnityEngine;
using Evrera;

public class PlatformAchievmentManager : BaseSingleton<PlatformAchievmentManager>
{
    public void Init()
    {

    }

    public void ShowAchievment()
    {
     
    }

    public void SetAchivementInfoStage( int nCurStage )
    {
		SetGoogleAchievmentStage( nCurStage );		
    }
 
    void SetGoogleAchievmentStage( int nCurStage )
    {
    }

    void ReportProgress(string strID, double progress)
    {

    }
}

/*
 * Controls a countdown button for a time-limited first purchase offer. Each game reset runs
 * RoundEnd, which starts the offer when the stored round count equals numRoundsToShowFPP and then
 * re-evaluates visibility. Starting the offer opens its popup and saves an expiry time in
 * PlayerPrefs; ShouldBeEnabled reads it back and keeps the object active only while nothing is
 * stored under FPP_Purchased and that expiry lies ahead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FirstPurchasePackage : MonoBehaviour
{
    public static FirstPurchasePackage instance = null;

    [SerializeField]
    private Text timerText;
    [SerializeField]
    private int numRoundsToShowFPP;

    DateTime expirationTime;
    TimeSpan remainingTimeUntilExpiration;
    private int lastSecond = -1;

    private void RoundEnd()
    {

        if (PlayerPrefs.GetInt("RoundsPlayed", 0) == numRoundsToShowFPP)
        {
            TimeValidator.Instance.TimeBasedAction(InitFPP, true);
        }

        TimeValidator.Instance.TimeBasedAction(() =>
        {
            this.gameObject.SetActive(this.ShouldBeEnabled());
        }, false);
    }

    private void InitFPP()
    {
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.FirstPurchasePackage);
        PlayerPrefs.SetString("FPPExpirationTime", TimeValidator.Instance.GetRealTime().AddHours(48).ToString());
    }

    private bool ShouldBeEnabled()
    {
        if (!PlayerPrefs.HasKey("FPP_Purchased") && PlayerPrefs.HasKey("FPPExpirationTime"))
        {
            // Update reads this field, so the timer shows the right time only once this check has
            // parsed the saved expiry.
            this.expirationTime = DateTime.Parse(PlayerPrefs.GetString("FPPExpirationTime"));
            if ((expirationTime - TimeValidator.Instance.GetRealTime()).TotalSeconds > 0)
            {
                return true;
            }
        }
        return false;
    }

    #region MonoBehaviour implementation

    void Awake()
    {
        instance = this;
        GameController.ResetGame += RoundEnd;
        this.gameObject.SetActive(this.ShouldBeEnabled());
    }

    #endregion

    public void OpenFPP()
    {
        PopupWindowUI.instance.PopupOrQueue(PopupWindowContainer.PopupIDs.FirstPurchasePackage);
    }

    public void RefreshButtonState()
    {
        this.gameObject.SetActive(this.ShouldBeEnabled());
    }

    void Update()
    {
        this.remainingTimeUntilExpiration = this.expirationTime - TimeValidator.Instance.GetRealTime();
        // Redraws only when the seconds component changes, so the text updates about once per
        // second.
        if (this.remainingTimeUntilExpiration.Seconds != this.lastSecond)
        {
            this.lastSecond = this.remainingTimeUntilExpiration.Seconds;
            // Hours come from TotalHours so whole days fold in: 1 day, 2 h, 3 min, 4 s shows 26 :
            // 03 : 04.
            this.timerText.text = Mathf.FloorToInt((float)this.remainingTimeUntilExpiration.TotalHours).ToString("00") + " : " + Mathf.FloorToInt((float)this.remainingTimeUntilExpiration.Minutes).ToString("00") + " : " + Mathf.FloorToInt((float)this.remainingTimeUntilExpiration.Seconds).ToString("00");
        }
    }
}

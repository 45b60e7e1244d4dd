/*
 * Fills a row with a crime's name, time limit, jail time and fine, all read from the offense's
 * crime type. The details action works out how long ago the offense happened and how long it still
 * has left, and shows each as a game message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClCrimeButton : ClButton {

    public Text crimeLabel;
    public Text expirationLabel;
    public Text fineLabel;
    public Text jailtimeLabel;

    [NonSerialized]
    public CrimeInfo crimeInfo;

    public override void Initialize(ButtonInfo buttonInfo) {
        base.Initialize(buttonInfo);
        crimeInfo = (CrimeInfo)buttonInfo;
        ShOffense offense = crimeInfo.offense;
        CrimeType crime = offense.GetCrime();
        crimeLabel.text = crime.crimeName;
        TimeSpan ts = TimeSpan.FromSeconds(crime.timeLimit);
        // Only minutes and seconds are shown, so hours drop out: 3725 seconds is 1h 2m 5s and
        // displays as 02:05.
        expirationLabel.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
        
        TimeSpan tsJail = TimeSpan.FromSeconds(crime.jailtime);
        jailtimeLabel.text = string.Format("{0:D2}:{1:D2}", tsJail.Minutes, tsJail.Seconds);

        fineLabel.text = crime.fine.ToString();
    }

    public void ViewDetailsAction() {
        ShOffense offense = crimeInfo.offense;
        // Elapsed time is the limit minus the time left, truncated to whole seconds. For example,
        // a 600 s limit with 150.7 s left gives 449 s, which shows as 00:07:29.
        int timeSinceCrime = (int)(offense.GetCrime().timeLimit - offense.GetTimeLeft());
        TimeSpan ts = TimeSpan.FromSeconds((timeSinceCrime));
        string message = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        buttonInfo.gameMan.UI.ShowGameMessage("Commited " + message + " ago");

        ts = TimeSpan.FromSeconds((offense.GetTimeLeft()));
        message = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
        buttonInfo.gameMan.UI.ShowGameMessage("Expires in " + message + " (if not arrested)");
    }

}

/*
 * Lists a player's offenses as buttons and shows their summed fine and jail time. An optional
 * crime index in args narrows both clearing and filling to buttons for that crime, so one crime's
 * entries can be refreshed without rebuilding the rest. Initialize stores the player before the
 * base setup runs, because the base fills the list from that player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CrimeMenu : ListMenu {
    [SerializeField] protected RectTransform contentPanel = null;
    [SerializeField] protected GameObject ticketButton = null;
    [SerializeField] protected Text fineText = null;
    [SerializeField] protected Text jailtimeText = null;
    [NonSerialized] public ShPlayer player;

    public override void ClearButtons(params object[] args) {
        byte crimeIndex;
        
        // Null means every offense; any other crime index limits the change to that crime.
        if (args.Length > 0) { 
            // args[0] must be a boxed byte; any other type makes this cast throw.
            crimeIndex = (byte)args[0];
        } else {
            crimeIndex = CrimeIndex.Null;
        }
        
        // Walking backwards lets RemoveAt drop entries without shifting the ones not yet visited.
        for (int i = buttonList.Count-1; i >= 0; i--) {
            ClButton button = buttonList[i];
            
            if (crimeIndex != CrimeIndex.Null) {
                //Filter out the buttons of a certain type
                ClCrimeButton crimeButton = button as ClCrimeButton;
                // Under a filter, buttons that are not crime buttons are kept.
                if (!crimeButton || crimeButton.crimeInfo.offense.GetCrimeIndex() != crimeIndex) {
                    continue;
                }
            }
            
            Destroy(button.gameObject);
            buttonList.RemoveAt(i);
        }
    }

    public override void FillButtons(params object[] args) {
        byte crimeIndex;
        
        if (args.Length > 0) { 
            crimeIndex = (byte)args[0];
        } else {
            crimeIndex = CrimeIndex.Null;
        }

        foreach (ShOffense offense in player.offenses) {
            if (crimeIndex == CrimeIndex.Null || offense.GetCrimeIndex() == crimeIndex) {
                CreateButton(new CrimeInfo(gameMan, contentPanel, player, offense));
            }
        }
        
        UpdateTexts();
    }

    public void UpdateTexts() {
        int fineTotal = 0;
        float jailtimeTotal = 0;
        
        // The totals always cover every offense, even when only one crime's buttons were refilled.
        foreach (ShOffense offense in player.offenses) {
            fineTotal += offense.GetCrime().fine;
            jailtimeTotal += offense.GetCrime().jailtime;
        }
        
        fineText.text = "$" + fineTotal;
        // Example: 3725 seconds formats as 01:02:05; whole days are not part of the output.
        TimeSpan timeSpan = TimeSpan.FromSeconds(jailtimeTotal);
        jailtimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

    public override void Initialize(GameMan gameMan, params object[] args) {
        ShPlayer player = (ShPlayer)args[0];
        this.player = player;
        //Turn off ticketing if we are ticketing ourself
        if (player == gameMan.clNetMan.myPlayer) {
            ticketButton.SetActive(false);
        }
        
        // This must come after player is set, because the base Initialize calls FillButtons, which
        // reads it.
        base.Initialize(gameMan, args);
    }

    public void OfferTicket() {
        gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Ticket, player.ID);
    }
}

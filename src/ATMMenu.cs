/*
 * Shows the bank and carried-cash balances and sends typed amounts to the server as deposit or
 * withdraw requests. The bank figure arrives through UpdateBalance, while cash is read from the
 * local player's inventory each time UpdateBalance runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class ATMMenu : Menu {
    [SerializeField] private InputField inputField = null;
    [SerializeField] private Text bankBalanceText = null;
    [SerializeField] private Text cashBalanceText = null;

    public void UpdateBalance(int bankBalance) {
        bankBalanceText.text = "$" + bankBalance;
        
        // Cash is not passed in, so it is only as current as the last UpdateBalance call.
        int cashBalance = gameMan.clNetMan.myPlayer.playerInventory.MyMoneyCount();
        cashBalanceText.text = "$" + cashBalance;
    }
    
    public void Deposit() {
        // Empty or non-numeric text sends nothing, and the amount is sent without a range check
        // here.
        if (int.TryParse(inputField.text, out int amount)) {
            gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Deposit, amount);
        }
        inputField.text = "0";
    }
    
    public void Withdraw() {
        if (int.TryParse(inputField.text, out int amount)) {
            gameMan.clNetMan.SendToServer(Channel.Reliable, SvPacket.Withdraw, amount);
        }
        inputField.text = "0";
    }
}

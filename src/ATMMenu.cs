using UnityEngine;
using UnityEngine.UI;

public class ATMMenu : Menu {
    [SerializeField] private InputField inputField = null;
    [SerializeField] private Text bankBalanceText = null;
    [SerializeField] private Text cashBalanceText = null;

    public void UpdateBalance(int bankBalance) {
        bankBalanceText.text = "$" + bankBalance;
        
        // Cash comes from the local inventory; only the bank balance comes from the caller.
        int cashBalance = gameMan.clNetMan.myPlayer.playerInventory.MyMoneyCount();
        cashBalanceText.text = "$" + cashBalance;
    }
    
    public void Deposit() {
        // int.Parse throws on empty or non-numeric text, and the amount is sent without a range
        // check here.
        gameMan.clNetMan.SendToServer(Channel.Reliable, (byte)SvPacket.Deposit, int.Parse(inputField.text));
        inputField.text = "0";
    }
    
    public void Withdraw() {
        gameMan.clNetMan.SendToServer(Channel.Reliable, (byte)SvPacket.Withdraw, int.Parse(inputField.text));
        inputField.text = "0";
    }
}

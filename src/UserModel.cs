/*
 * Holds the player's energy and coins. Each property setter writes the field and notifies
 * listeners, and the energy and coin setters also save to PlayerPrefs. TotalEnergy is not saved;
 * Init sets it to 30 each time.
 */
using RalsaLio;
using UnityEngine;

public class UserModel: Model
{
    private int totalEnergy;
    public int TotalEnergy
    {
        get => totalEnergy;
        set
        {
            totalEnergy = value;
            NotifyVisitor("TotalEnergy", totalEnergy);
        }
    }

    private int currentEnergy;
    public int CurrentEnergy
    {
        get => currentEnergy;
        set
        {
            currentEnergy = value;
            PlayerPrefs.SetInt("energy", currentEnergy);
            NotifyVisitor("CurrentEnergy", currentEnergy);
        }
    }

    private int coinCount;
    public int CoinCount
    {
        get => coinCount;
        set
        {
            coinCount = value;
            PlayerPrefs.SetInt("coinCount", coinCount);
            NotifyVisitor("CoinCount", coinCount);
        }
    }

    public override void Init()
    {
        // This must come before CurrentEnergy, because the saved-energy default reads TotalEnergy.
        // On a first launch the player starts full at 30.
        TotalEnergy = 30;
        CoinCount = PlayerPrefs.GetInt("coinCount", 0);
        // Going through the setter writes the loaded value back and notifies listeners with the
        // starting energy.
        CurrentEnergy = PlayerPrefs.GetInt("energy", TotalEnergy);
    }
}

/*
 * Drives a popup that moves money between the player's total and a bank piece in steps of 5, and
 * shows that bank's interest rate and balance. The bank property must be set before Update draws
 * anything. setPosition places the window, the add and minus buttons shift the money, and the okay
 * button unlocks the player, clears the selected program and hides the window.
 */
using UnityEngine;

public class BankingWindow : MonoBehaviour {
    public tk2dTextMesh interestRateText;
    public tk2dTextMesh investmentText;

    public float minX;
    public float maxX = 12;
    public float maxY = 11;

    protected NetworkTreasure _bank;

    public NetworkTreasure bank
    {
        get
        {
            return _bank;
        }
        set
        {
            _bank = value;
        }
    }

    public void setPosition(float x, float y)
    {
        // x is clamped into [minX, maxX], and a y above maxY is moved down by 23, so y = 14 with
        // maxY 11 becomes -9.
        float newX = Mathf.Clamp(x, minX, maxX);
        float newY = y;

        if(newY > maxY)
        {
            newY -= 23;
        }

        transform.position = new Vector3(newX, newY, transform.position.z);
    }

    public void addInvestmentButtonPressed()
    {
        // Needs at least 5 money, so the player's total cannot drop below zero.
        if(GridManager.instance.money - 5 >= 0)
        {
            _bank.moneyInvested += 5;
            GridManager.instance.money -= 5;
            GridManager.instance.playClickSound();
        }
    }

    public void minusInvestmentButtonPressed()
    {
        if(_bank.moneyInvested - 5 >= 0)
        {
            _bank.moneyInvested -= 5;
            GridManager.instance.money += 5;
			GridManager.instance.playClickSound();
        }
    }

    public void okayButtonPressed()
    {
		GridManager.instance.playClickSound();
        GridManager.instance.player.locked = false;
        Program.selectedProgram = null;
		gameObject.SetActive(false);
    }

    void Update () {
        if(gameObject.activeInHierarchy && _bank != null)
        {
            NetworkNode currentNode = GridManager.instance.currentNode(_bank.gridPos) as NetworkNode;
            // Shown as a percentage: an interestPerTreasure of 0.01 with 3 treasures gives 3,
            // drawn as "3.000%".
            float interest = _bank.interestPerTreasure * currentNode.levelSettings.numTreasure * 100;
            interestRateText.text = string.Format("^C3ede00ffBank\n^Cd8b257ffInterest: {0}%", interest.ToString("f3"));
            interestRateText.Commit();

            investmentText.text = string.Format("${0}", (int)_bank.moneyInvested);
            investmentText.Commit();
        }
    }
}

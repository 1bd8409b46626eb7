using UnityEngine;

public class RatTutorial : Tutorial {

    public InvestmentWindow investmentWindow; //must be assigned
    public GameObject moneyGainFlyTextPrefab;

    public int neededMoney = 25; //hook this up from the dungeon
    public string outOfMoneyFilename = "Levels/Ratnet/outofmoney";
    public string resetFeeFilename = "Levels/Ratnet/resetfee";
    public string secondResetFeeFilename = "Levels/Ratnet/secondresetfee";
    public bool shouldBootBecauseOfMoney = true;

    public AudioClip cashSound;

    public bool shouldShowIntro = false;
    public string introFile = "Levels/Ratnet/ratmoneyintro";

    public static int startResetFee = 20;
    public static int resetFee = 20;
    /// <summary>
    /// Grows by one after each paid rebuild, so with a start fee of 20 the fees run 20, 40, 120,
    /// 480.
    /// </summary>
    public static int resetFeeMultiplier = 2; //starts at 2x, then 3x, then 4x, etc., leaving resetFee as the current one

    /// <summary>
    /// Runs only on the dungeon map; while a battle is open the money check waits.
    /// </summary>
    public override void LateUpdate() {
        if(MatchManager.instance != null) {
            return;
        }

        if(DungeonGridManager.dungInstance != null && shouldBootBecauseOfMoney) {
            // A player holding at least the needed amount is never booted, however the turn
            // stands.
            if(DungeonGridManager.dungInstance.money >= neededMoney) {
                //do nothing; we have plenty of money
                return;
            } else {
                //make sure we've used all our moves
                if(!DungeonGridManager.dungInstance.allPiecesTurnReady() ||
                   DungeonGridManager.dungInstance.currentTurn != GridManager.Turn.PlayerTurn) {
                    return;
                }

                //great, now start the funny sequence
                if(DungeonGridManager.dungInstance.currentState == GridManager.GameState.ITEM_STATE) {
                    // Cancelling the item state should return to the run state; if it does not,
                    // the check below waits for a later frame.
                    DungeonGridManager.dungInstance.itemCancelButtonPressed(); //the sequence may have started while in item state
                }
                if(DungeonGridManager.dungInstance.currentState != GridManager.GameState.RUN_STATE) {
                    return;
                }
                BasicScrollingText.COST_VALUE = string.Format("${0}", neededMoney);
                // The loss is deferred until the out-of-money chat is closed.
                DungeonGridManager.dungInstance.chatWindowCloseEvent = finishLostByMoney;
                DungeonGridManager.dungInstance.dungChatWindow.activateFile(
                    outOfMoneyFilename, "@GEKKO.CHAT");
            }
        }
    }

    /// <summary>
    /// Whichever grid is active takes the loss, with the battle grid checked first.
    /// </summary>
    public void finishLostByMoney() {
        if(MatchManager.instance != null) {
            MatchManager.instance.loseGame();
        }  else if(DungeonGridManager.dungInstance != null) {
            DungeonGridManager.dungInstance.loseGame();
        }
    }

    public override void onGameState() {
        if (shouldShowIntro && PersistentHubManager.instance.defeatedVirus) {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "@GEKKO.CHAT");
        }
        investmentWindow.transform.position = new Vector3(6, -48, -7); //this sucks a bit, but OH WELL
    }

    /// <summary>
    /// Shows the fee chat first; the money is only taken when the chat closes, in finishResetFee.
    /// </summary>
    public override void onRebuildLevel() {
        BasicScrollingText.COST_VALUE = string.Format("${0}", resetFee);
        DungeonGridManager.dungInstance.chatWindowCloseEvent = finishResetFee;
        // Any fee above the starting one means a rebuild has already been paid, so the repeat
        // message is used.
        if (resetFee > startResetFee) {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(
                secondResetFeeFilename, "@GEKKO.CHAT");
        } else {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(
                resetFeeFilename, "@GEKKO.CHAT");
        }
        investmentWindow.transform.position = new Vector3(6, -48, -7); //this sucks a bit, but OH WELL
    }

    //used after telling them how much the fee is
    public void finishResetFee() {
        //play a nice little,
        //RICHHH
        GlobalAudio.instance.audio.PlayOneShot(cashSound);

        //and a flytext
        Player ourPlayer = DungeonGridManager.dungInstance.player;
        GameObject flyTextObj = (GameObject)Instantiate(moneyGainFlyTextPrefab);
        FlyText flyText = flyTextObj.GetComponent<FlyText>();
        flyTextObj.transform.position = new Vector3(ourPlayer.transform.position.x,
                                                    ourPlayer.transform.position.y,
                                                    flyTextObj.transform.position.z);
        flyText.target = GridManager.instance.moneyText.gameObject;
        flyText.setText(string.Format("-${0}", resetFee));

        //and actually do the deducting
        GridManager.instance.money -= resetFee;

        resetFee *= resetFeeMultiplier;
        resetFeeMultiplier++;
    }

    /// <summary>
    /// Fee and multiplier are static, so they must be reset here or they would carry over into the
    /// next network.
    /// </summary>
    public override void onLeaveNetwork() {
        resetFee = startResetFee;
        resetFeeMultiplier = 2;
    }

    public override void onNewLevelLoad() {
        if (shouldShowIntro && PersistentHubManager.instance.defeatedVirus) {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "@GEKKO.CHAT");
        }

        // Every new level starts back at the base fee.
        resetFee = startResetFee;
        resetFeeMultiplier = 2;
        investmentWindow.transform.position = new Vector3(6, -48, -7); //this sucks a bit, but OH WELL
    }
}

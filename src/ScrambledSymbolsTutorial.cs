/*
 * Optionally plays a chat on level load, rebuild or game state, then remaps symbols. The remap
 * shuffles the symbol sprites and gives every buried piece and the exit the sprite that follows
 * its own in the shuffled order. SymbolLegend's static fields receive the mapping for the exit,
 * mine, treasure and enemy sprites. Digging up buns counts toward unlocking the exit at three, and
 * leaving the level or the network clears the legend mapping.
 */
using UnityEngine;

public class ScrambledSymbolsTutorial : Tutorial {

    public bool showIntro = true;
    public bool showRepeat = true;
    public string introFile = "Levels/Eggnet/symbolshuffleintro";
    public string repeatFile = "Levels/Eggnet/symbolshufflerepeat";
    public Sprite[] symbolSprites;
    public Sprite exitSprite;
    public Sprite mineSprite;
    public Sprite treasureSprite;
    public Sprite enemySprite;

    public PulseText bunNumText;
    /// <summary>
    /// Counts bun digs on this instance; both the on-screen text and the unlock check read it.
    /// </summary>
    protected int _numBuns;

    public override void bunDugUp() {
        _numBuns++;
        bunNumText.setText(string.Format("Bun Buns: {0}/3", _numBuns));
        bunNumText.startPulse();

        // The check uses >=, so every dig after the third calls unlockExit again.
        if(_numBuns >= 3) {
            DungeonGridManager.dungInstance.unlockExit();
        }
    }

    public override void onNewLevelLoad() {
        if(showIntro) {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "@KERN.CHAT");
        }
        shuffleSymbols();
    }

    public override void onRebuildLevel() {
        if(showRepeat) {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(repeatFile, "@KERN.CHAT");
        }
        shuffleSymbols();
    }

    public override void onGameState() {
        if(showIntro) {
            DungeonGridManager.dungInstance.dungChatWindow.activateFile(introFile, "@KERN.CHAT");
        }
        shuffleSymbols();
    }

    public override void onLevelExit() {
        // Clears the mapping written by shuffleSymbols and flags the legend to refresh.
        // onLeaveNetwork repeats the same steps.
        SymbolLegend.shuffledExitSprite = null;
        SymbolLegend.shuffledMineSprite = null;
        SymbolLegend.shuffledTreasureSprite = null;
        SymbolLegend.shuffledEnemySprite = null;
        SymbolLegend.shouldUpdateLegend = true;
    }

    public override void onLeaveNetwork() {
        SymbolLegend.shuffledExitSprite = null;
        SymbolLegend.shuffledMineSprite = null;
        SymbolLegend.shuffledTreasureSprite = null;
        SymbolLegend.shuffledEnemySprite = null;
        SymbolLegend.shouldUpdateLegend = true;
    }

    public void shuffleSymbols() {
        // Shuffles a copy, so symbolSprites itself keeps its order for the legend loop below.
        Sprite[] newSprites = new Sprite[symbolSprites.Length];
        for(int i = 0; i < symbolSprites.Length; i++) {
            newSprites[i] = symbolSprites[i];
        }
        GlobalFuncs.shuffle(newSprites);

        //go through each buried and match the shuffled array with their sprite
        for(int i = 0; i < GridManager.instance.gridWidth; i++) {
            for(int j = 0; j < GridManager.instance.gridHeight; j++) {
                BuriedPiece buriedPiece = GridManager.instance.getBuried(new Vector2(i, j));
                // The exit is excluded here and remapped on its own below, so it is shifted only
                // once even if getBuried returns it.
                if(buriedPiece != null && buriedPiece != DungeonGridManager.dungInstance.exit) {
                    Sprite spriteToFind = buriedPiece.iconSprite;
                    for(int k = 0; k < newSprites.Length; k++) {
                        if(spriteToFind == newSprites[k]) {
                            // Each sprite maps to its successor in the shuffled array, wrapping at
                            // the end. For example, shuffled [B, D, A, C] turns B into D and C
                            // into B. With at least two distinct sprites, no symbol maps to
                            // itself, and pieces whose sprite is not in the array keep it.
                            Sprite newSprite = newSprites[(k + 1) % newSprites.Length];
                            buriedPiece.iconSprite = newSprite;
                            break;
                        }
                    }
                }
            }
        }

        //and then do the exit
        DungeonExit dungExit = DungeonGridManager.dungInstance.exit;
        // The exit uses the same successor rule, so its new icon matches the legend entry for its
        // old one.
        Sprite exitIcon = dungExit.iconSprite;
        for(int i = 0; i < newSprites.Length; i++) {
            if(exitIcon == newSprites[i]) {
                Sprite newSprite = newSprites[(i + 1) % newSprites.Length];
                dungExit.iconSprite = newSprite;
                break;
            }
        }

        //and finally set up the legend
        for(int i = 0; i < symbolSprites.Length; i++) {
            // For each original symbol, looks up its successor; if the symbol is the exit, mine,
            // treasure or enemy sprite, the legend records what it now looks like.
            Sprite symbol = symbolSprites[i];
            Sprite replacement = null;
            for(int j = 0; j < newSprites.Length; j++) {
                if(symbol == newSprites[j]) {
                    replacement = newSprites[(j + 1) % newSprites.Length];
                    break;
                }
            }

            if(symbol == exitSprite) {
                SymbolLegend.shuffledExitSprite = replacement;
            }
            if(symbol == mineSprite) {
                SymbolLegend.shuffledMineSprite = replacement;
            }
            if(symbol == treasureSprite) {
                SymbolLegend.shuffledTreasureSprite = replacement;
            }
            if(symbol == enemySprite) {
                SymbolLegend.shuffledEnemySprite = replacement;
            }
        }

        //we're done!
        SymbolLegend.shouldUpdateLegend = true;
    }
}

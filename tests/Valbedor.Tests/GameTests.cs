/*
 * Drives the game's turn, movement, splitting, battle, production, save and end-of-game rules by
 * calling ValbedorGame's private methods through reflection on an instance built without a
 * constructor. Each test starts from the fresh board the constructor sets up and reads the game's
 * static state (fleet lists, scene, turn, active system) to check the result. Clicks are faked by
 * writing the cursor and button statics and then running the update method for the current scene,
 * so tests that switch to the system scene must set the scene first.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Valbedor;
using Xunit;

// The game and the app keep their state in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Valbedor.Tests
{
    /// <summary>
    /// The game's jobs, run through ValbedorGame's own update code with no window or content:
    /// a click is the cursor position and button flags that UpdateMouse would have set.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// GetUninitializedObject skips every constructor, so no window or graphics device is made;
        /// the instance only serves as the target for the private instance methods invoked in Call.
        /// </summary>
        private readonly ValbedorGame game = (ValbedorGame)RuntimeHelpers.GetUninitializedObject(typeof(ValbedorGame));

        /// <summary>
        /// xUnit builds a new GameTests for each Fact, so every test starts from a new game on the
        /// Valbedor board in the planet scene, with 250 ships on each side as the tests count them.
        /// </summary>
        public GameTests()
        {
            ValbedorGame.soundMuted = true;
            // The game saves under Content/ of its working folder, the output folder it runs from.
            System.IO.Directory.CreateDirectory("Content");
            Call("initializeNewGame", 15, 15, 250, 250);
            ValbedorGame.scene = ValbedorScene.PlanetScene;
        }

        /// <summary>
        /// Looks up a private instance method by name and runs it on the uninitialized game; an
        /// exception the method throws arrives wrapped in a TargetInvocationException.
        /// </summary>
        private void Call(string method, params object[] args)
        {
            typeof(ValbedorGame).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, args);
        }

        /// <summary>
        /// A left click also sets leftClickHeld to 1 and a right click sets it to 0; the click goes
        /// to UpdateSystemScene only when the scene is SystemScene, and otherwise to
        /// UpdatePlanetScene.
        /// </summary>
        private void Click(Vector2 at, bool right = false)
        {
            ValbedorGame.cursorPos = at;
            ValbedorGame.leftClicked = !right;
            ValbedorGame.rightClicked = right;
            ValbedorGame.leftClickHeld = right ? 0 : 1;
            Call(ValbedorGame.scene == ValbedorScene.SystemScene ? "UpdateSystemScene" : "UpdatePlanetScene");
        }

        /// <summary>
        /// Read again on each use, so after a merge, split or load it is whichever fleet is first
        /// in pFleets at that moment.
        /// </summary>
        private static Fleet Player => ValbedorGame.pFleets[0];

        [Fact]
        public void NewGameStartsBothFleetsOnTheValbedorBoard()
        {
            Assert.Equal("Valbedor", ValbedorGame.activeSystem.Name);
            Assert.Same(ValbedorGame.activeSystem.PlayerStartingPoint, Player.CurrentHex);
            Assert.Same(ValbedorGame.activeSystem.EnemyStartingPoint, ValbedorGame.eFleets[0].CurrentHex);
            Assert.Equal(PlanetSceneTurn.PlayerTurn, ValbedorGame.turn);
        }

        [Fact]
        public void SelectedFleetMovesToTheClickedNeighbour()
        {
            // Find picks the first neighbour a fleet may enter, which never includes a gate hex
            // (see the board test).
            Hex from = Player.CurrentHex;
            Hex to = from.Neighbors.Find(h => h.OpenForFleet);
            // The left click on the fleet's own hex selects it, and the right click on the
            // neighbour orders the move.
            Click(from.Position);
            Click(to.Position, right: true);
            Assert.Same(to, Player.CurrentHex);
            Assert.Same(Player, to.Occupant);
            Assert.Null(from.Occupant);
            Assert.True(Player.Moved);
        }

        [Fact]
        public void FleetsOfOneSideMergeWithAShipWeightedHitRate()
        {
            Hex from = Player.CurrentHex;
            // Merging 250 ships at the starting rate of 0.2 with 50 at 0.5 gives (50 + 25) / 300 =
            // 0.25; moveTo returns null because no battle starts.
            Fleet other = new Fleet(50, 0.5, from.Neighbors.Find(h => h.OpenForFleet), ValbedorFaction.Player);
            ValbedorGame.pFleets.Add(other);
            Assert.Null(Player.moveTo(other.CurrentHex));
            Assert.Single(ValbedorGame.pFleets);
            Assert.Equal(300, Player.NumShips);
            Assert.Equal((250 * 0.2 + 50 * 0.5) / 300, Player.HitFreq, 10);
            Assert.Null(from.Occupant);
        }

        [Fact]
        public void SplitFleetPutsTwentyShipsOnTheChosenHex()
        {
            // This screen spot toggles the split dialogue in the planet scene; a second click on
            // it closes the dialogue.
            Click(new Vector2(104, 657));
            Assert.True(ValbedorGame.splittingDialogue);
            Hex to = Player.CurrentHex.Neighbors.Find(h => h.OpenForFleet);
            Click(to.Position);
            Assert.Equal(2, ValbedorGame.pFleets.Count);
            // The default split is 20 ships, so 250 becomes 230 and the new fleet holds 20.
            Assert.Equal(230, Player.NumShips);
            Assert.Equal(20, to.Occupant.NumShips);
            Assert.True(Player.SplitThisTurn);
            Click(new Vector2(104, 657));
            Assert.False(ValbedorGame.splittingDialogue);

            // Splitting off every ship of the only fleet leaves none that can still act.
            Call("initializeNewGame", 15, 15, 250, 250);
            // With the split size equal to the whole fleet, the new fleet takes all 250 ships, the
            // old fleet leaves pFleets, and nothing stays selected.
            Click(new Vector2(104, 657));
            ValbedorGame.splitFleetSize = Player.NumShips;
            to = Player.CurrentHex.Neighbors.Find(h => h.OpenForFleet);
            Click(to.Position);
            Assert.Equal(250, to.Occupant.NumShips);
            Assert.Same(to.Occupant, Assert.Single(ValbedorGame.pFleets));
            Assert.Null(ValbedorGame.selectedFleet);
        }

        [Fact]
        public void AttackingAnAdjacentEnemyStartsABattleWithThePlayerFirst()
        {
            Fleet enemy = ValbedorGame.eFleets[0];
            enemy.moveTo(Player.CurrentHex.Neighbors.Find(h => h.OpenForFleet));
            // Attacking returns the Battle; neither fleet enters the other's hex, so each keeps
            // its own.
            Battle battle = Player.moveTo(enemy.CurrentHex);
            Assert.Same(Player, battle.PlayerFleet);
            Assert.Equal(BattleStage.Beginning, battle.LastStage);
            Assert.Equal(BattleStage.PlayerFirstStrike, battle.Stage);
            Assert.NotSame(enemy.CurrentHex, Player.CurrentHex);
        }

        [Fact]
        public void BattleFoughtToTheEndGivesVictoryOrDefeat()
        {
            // At a hit rate of 0.5 every first-strike shot hits.
            Board board = ValbedorGame.activeSystem.board;
            Player.HitFreq = 0.5;
            ValbedorGame.eFleets[0].HitFreq = 0.5;
            // Hexes[6,11] and Hexes[6,13] sit next to the players' start, so each small fleet is
            // adjacent to the fleet it fights; a single updateBattle(true) call brings each battle
            // to its final stage.
            Fleet weak = new Fleet(5, 0.2, board.Hexes[6, 11], ValbedorFaction.Enemy);
            Battle won = new Battle(Player, weak, ValbedorFaction.Player);
            won.updateBattle(true);
            Assert.Equal(BattleStage.Victory, won.Stage);
            Assert.True(weak.NumShips <= 0);

            Fleet few = new Fleet(5, 0.2, board.Hexes[6, 13], ValbedorFaction.Player);
            Battle lost = new Battle(few, ValbedorGame.eFleets[0], ValbedorFaction.Enemy);
            lost.updateBattle(true);
            Assert.Equal(BattleStage.Defeat, lost.Stage);
        }

        [Fact]
        public void RetreatingMovesTheFleetAwayAndEndsTheBattle()
        {
            Fleet enemy = ValbedorGame.eFleets[0];
            enemy.moveTo(Player.CurrentHex.Neighbors.Find(h => h.OpenForFleet));
            Hex before = Player.CurrentHex;
            Battle battle = Player.moveTo(enemy.CurrentHex);
            // updateBattle(true) and then updateBattle(false) makes the attacker retreat; the loop
            // then calls updateBattle(false) until it returns true, which ends the battle.
            battle.updateBattle(true);
            battle.updateBattle(false);
            Assert.Equal(BattleStage.PlayerRetreat, battle.LastStage);
            while (!battle.updateBattle(false)) { }
            Assert.NotSame(before, Player.CurrentHex);
            Assert.DoesNotContain(Player.CurrentHex.Neighbors, h => h == enemy.CurrentHex);

            // At the board's edge every safe hex is next to the other side, and the hex straight
            // away from it holds a gate: a fleet that attacks there and then retreats takes a free
            // hex, not the gate.
            Board board = ValbedorGame.activeSystem.board;
            // Reuses the outer battle and enemy variables, placing both fleets first and then
            // running the same retreat sequence as above.
            void Retreat(Hex player, Hex enemyAt, ValbedorFaction attacker)
            {
                Player.moveTo(player);
                enemy.moveTo(enemyAt);
                battle = new Battle(Player, enemy, attacker);
                battle.updateBattle(true);
                battle.updateBattle(false);
                while (!battle.updateBattle(false)) { }
            }
            // Hexes[0,12] lies beside the left gate at Hexes[0,10], and Hexes[9,7] lies beside the
            // right gate at Hexes[9,9]; the second case has the enemy attack, so the enemy is the
            // one that retreats.
            Retreat(board.Hexes[0, 12], board.Hexes[0, 13], ValbedorFaction.Player);
            Assert.NotSame(board.Hexes[0, 12], Player.CurrentHex);
            Assert.Null(Player.CurrentHex.MyGate);
            Retreat(board.Hexes[9, 6], board.Hexes[9, 7], ValbedorFaction.Enemy);
            Assert.NotSame(board.Hexes[9, 7], enemy.CurrentHex);
            Assert.Null(enemy.CurrentHex.MyGate);
        }

        [Fact]
        public void BoardHidesItsEdgesAndGatesCloseTheirHexes()
        {
            SolarSystem valbedor = ValbedorGame.activeSystem;
            Hex start = valbedor.PlayerStartingPoint;
            Assert.Equal(6, start.Neighbors.Count);
            Assert.Contains(valbedor.board.Hexes[6, 11], start.Neighbors);
            Assert.Contains(valbedor.board.Hexes[7, 10], start.Neighbors);
            Assert.True(valbedor.board.Hexes[0, 0].Invisible);
            // An edge hex keeps only three neighbours, because invisible hexes such as Hexes[0,0]
            // are left out.
            Assert.Equal(3, valbedor.board.Hexes[0, 19].Neighbors.Count);

            Assert.Same(valbedor.board.Hexes[9, 9], valbedor.RightGate.MyHex);
            Assert.Equal("Aegis", valbedor.RightGate.Destination.Name);
            Assert.Same(valbedor.board.Hexes[0, 10], valbedor.LeftGate.MyHex);
            // A gate's hex is closed to fleets, which keeps Find(h => h.OpenForFleet) in the other
            // tests off the gates.
            Assert.False(valbedor.RightGate.MyHex.OpenForFleet);
        }

        [Fact]
        public void EndTurnHandsOverToTheEnemyAndCountsDownProduction()
        {
            // This spot is the end-turn button; both production countdowns drop from 10 to 9, and
            // the enemy fleet has not moved yet when its turn begins.
            Click(new Vector2(226, 745));
            Assert.Equal(PlanetSceneTurn.EnemyTurn, ValbedorGame.turn);
            Assert.Equal(9, Player.TurnsTilBoost);
            Assert.Equal(9, ValbedorGame.turnsBeforeShipsBuilt);
            Assert.False(ValbedorGame.eFleets[0].Moved);
        }

        [Fact]
        public void TenthEndOfTurnBringsTheBuiltShipsToTheRallyPoint()
        {
            int before = ValbedorGame.activeSystem.PNumShips;
            // After ten turns the build countdown is back at 10, the system's player count has
            // grown by 5 + 10 + 15 = 30, and the built ships stand as a second fleet on the entry
            // point.
            for (int i = 0; i < 10; i++)
            {
                Call("EndTurn");
            }
            Assert.Equal(10, ValbedorGame.turnsBeforeShipsBuilt);
            Assert.Equal(before + 5 + 10 + 15, ValbedorGame.activeSystem.PNumShips);
            Assert.Equal(2, ValbedorGame.pFleets.Count);
            Assert.Same(ValbedorGame.activeSystem.PlayerEntryPoint, ValbedorGame.pFleets[1].CurrentHex);
        }

        [Fact]
        public void ContinueLoadsTheGameSavedAtTheEndOfTurn()
        {
            Player.moveTo(Player.CurrentHex.Neighbors.Find(h => h.OpenForFleet));
            Hex moved = Player.CurrentHex;
            // EndTurn saves the game under the Content folder the constructor created.
            Call("EndTurn");
            // Starting over with other values puts the player somewhere else and gives the enemy
            // 125 ships, so the matching position, the 250 enemy ships and the enemy's turn
            // checked below can only come from the save.
            Call("initializeNewGame", 15, 10, 250, 125);
            Assert.NotEqual(moved.SpaceY, Player.CurrentHex.SpaceY);
            Assert.True((bool)typeof(ValbedorGame).GetMethod("loadGame", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, null));
            Assert.Equal((moved.SpaceX, moved.SpaceY), (Player.CurrentHex.SpaceX, Player.CurrentHex.SpaceY));
            Assert.Equal(250, ValbedorGame.eFleets[0].NumShips);
            Assert.Equal(PlanetSceneTurn.EnemyTurn, ValbedorGame.turn);
        }

        [Fact]
        public void OverproducingTradesBuildRateForTwentyShips()
        {
            // In the system scene the click at (104, 657) opens the overproducing dialogue for the
            // selected system, and (595, 437) accepts it, which leaves Eden's build rate at 14
            // with 20 player ships.
            ValbedorGame.scene = ValbedorScene.SystemScene;
            SolarSystem eden = ValbedorGame.systems[6];
            ValbedorGame.selectedSystem = eden;
            Click(new Vector2(104, 657));
            Assert.True(ValbedorGame.overproducingDialogue);
            Click(new Vector2(595, 437));
            Assert.Equal(14, eden.BuildRate);
            Assert.Equal(20, eden.PNumShips);
        }

        [Fact]
        public void AddAndRemoveShipsKeepTheSystemsHitRateWeighted()
        {
            SolarSystem aegis = ValbedorGame.systems[4];
            // The rate is weighted by ship count: (10 × 0.2 + 30 × 0.4) / 40 = 14 / 40 = 0.35;
            // removing the 30 ships at 0.4 leaves 2 / 10 = 0.2; removing the last 10 leaves a rate
            // of 0.
            aegis.addShips(ValbedorFaction.Player, 10, 0.2);
            aegis.addShips(ValbedorFaction.Player, 30, 0.4);
            Assert.Equal(0.35, aegis.PHitFreq, 10);
            aegis.removeShips(ValbedorFaction.Player, 30, 0.4);
            Assert.Equal(0.2, aegis.PHitFreq, 10);
            aegis.removeShips(ValbedorFaction.Player, 10, 0.2);
            Assert.Equal(0, aegis.PHitFreq);
            // Adding zero ships leaves Aegis's enemy rate at 0.2 however high the added rate is.
            aegis.addShips(ValbedorFaction.Enemy, 0, 0.9);
            Assert.Equal(0.2, aegis.EHitFreq);
        }

        [Fact]
        public void LastEnemyFleetGoneTakesTheSystemAndMovesTheFrontLeft()
        {
            // With no enemy fleets left, EndTurn hands systems[3] to the player, makes Verutum the
            // active system and moves to the system scene.
            ValbedorGame.eFleets.Clear();
            Call("EndTurn");
            Assert.Equal(ValbedorFaction.Player, ValbedorGame.systems[3].Faction);
            Assert.Equal("Verutum", ValbedorGame.activeSystem.Name);
            Assert.Equal(ValbedorScene.SystemScene, ValbedorGame.scene);
        }

        [Fact]
        public void EndTurnAfterTheLastBattleEndsTheGame()
        {
            // The last enemy fleet in Sheol is gone, or the last player fleet in Eden, and the
            // player clicks end turn.
            ValbedorGame.activeSystem = ValbedorGame.systems[0];
            ValbedorGame.eFleets.Clear();
            Click(new Vector2(226, 745));
            Assert.Equal(ValbedorScene.Victory, ValbedorGame.scene);

            // The game is started again because the first case left the scene at Victory; Eden
            // then loses its last player fleet, and end turn gives Defeat.
            Call("initializeNewGame", 15, 15, 250, 250);
            ValbedorGame.scene = ValbedorScene.PlanetScene;
            ValbedorGame.activeSystem = ValbedorGame.systems[6];
            ValbedorGame.pFleets.Clear();
            Click(new Vector2(226, 745));
            Assert.Equal(ValbedorScene.Defeat, ValbedorGame.scene);
        }
    }
}

/*
 * Runs one fleet-against-fleet engagement as a state machine that the caller advances one step per
 * updateBattle call. The constructor picks the opening first-strike stage from the attacking
 * faction. The first-strike and attack stages call private combat methods that roll one NextDouble
 * per firing ship, store the kills in lastDamage and subtract them from the defending Fleet. When
 * the fighting flag is false on an attack turn, the side whose turn it is retreats instead: it
 * takes reduced fire, searches its neighbouring hexes for a place to flee to, may shed ships into
 * new fleets registered with ValbedorGame, and moves. Victory and Defeat drop the beaten fleet
 * from the game's fleet lists, and a finished retreat or a decided battle reaches Ending, where
 * the next call returns true.
 */
using System;
using System.Collections.ObjectModel;

namespace Valbedor
{
    public class Battle
    {
        //These are constants which allow the game to be balanced
        private const int smallFleetSize = 20;
        /// <summary>
        /// Ships beyond the first 100 fire at HitFreq × largeFleetCrowdingFactor; e.g. 150 ships at
        /// 0.4 expect 100 × 0.4 + 50 × 0.04 = 42 kills.
        /// </summary>
        private const int largeFleetSize = 100;
        /// <summary>
        /// With HitFreq at 0.5 or more the doubled chance reaches 1, and since NextDouble is always
        /// below 1 every first-strike shot then hits.
        /// </summary>
        private const double firstStrikeFactor = 2;
        private const double largeFleetCrowdingFactor = .1;
        /// <summary>
        /// Scales the pursuer's hit chance against a retreating fleet; all pursuing ships fire,
        /// with no 100-ship limit.
        /// </summary>
        private const double retreatAttackFactor = .1;

        private Fleet pFleet;
        private Fleet eFleet;
        private ValbedorFaction attacker;
        /// <summary>
        /// The stage the next updateBattle call will run.
        /// </summary>
        private BattleStage stage;
        /// <summary>
        /// The stage the most recent updateBattle call ran, or the retreat stage it switched to.
        /// </summary>
        private BattleStage lastStage;
        /// <summary>
        /// Ships destroyed by the latest combat roll, already capped at what the defender had;
        /// stages that roll no dice leave the previous value in place.
        /// </summary>
        public int lastDamage;
        /// <summary>
        /// Shared by every hit roll and by the random spread of split-off ships during retreats.
        /// </summary>
        private Random rand = new Random();

        /// <summary>
        /// Keeps references to both fleets, so every combat step changes the callers' Fleet objects
        /// directly.
        /// </summary>
        public Battle(Fleet playerFleet, Fleet enemyFleet, ValbedorFaction atk)
        {
            pFleet = playerFleet;
            eFleet = enemyFleet;
            attacker = atk;
            //The power gets a first strike advantage depending on who attacks first
            if (attacker == ValbedorFaction.Player)
            {
                stage = BattleStage.PlayerFirstStrike;
            }
            else
            {
                stage = BattleStage.EnemyFirstStrike;
            }
            // Beginning only marks that no step has run yet; the first updateBattle call
            // overwrites it.
            lastStage = BattleStage.Beginning;
        }
        //The battle is a finite state machine.  These are the possible stages
        public Boolean updateBattle(Boolean fighting)
        {
            // Recorded before the switch so LastStage reports the step this call performed; the
            // retreat branches overwrite it below.
            lastStage = stage;
            switch (stage)
            {
                //enemy first strike
                case BattleStage.EnemyFirstStrike:
                    // The attacker shoots first with up to 20 ships at double the hit rate, then
                    // attacks as usual; combat alternates from there.
                    enemyFirstStrike();
                    stage = BattleStage.EnemyAttack;
                    // Checked right after the player is shot at so a fleet at zero gets no further
                    // turn; Defeat itself is handled on the next call.
                    if (pFleet.NumShips <= 0)
                    {
                        stage = BattleStage.Defeat;
                    }

                    break;
                //player first strike
                case BattleStage.PlayerFirstStrike:
                    playerFirstStrike();
                    // A player first strike likewise hands the next turn to the player's normal
                    // attack, so the first striker fires twice in a row.
                    stage = BattleStage.PlayerAttack;
                    if (eFleet.NumShips <= 0)
                    {
                        stage = BattleStage.Victory;
                    }
                    break;
                //enemy attack
                case BattleStage.EnemyAttack:
                    //if they are attacking
                    if (fighting == true)
                    {
                        enemyAttack();
                        stage = BattleStage.PlayerAttack;
                    }
                    //otherwise they are retreating
                    else
                    {
                        // The enemy takes reduced fire from the player while breaking away; the
                        // move itself happens in the EnemyRetreat stage on the next call.
                        enemyRetreat();
                        // Set here too so LastStage reports the retreat decision rather than
                        // EnemyAttack.
                        lastStage = BattleStage.EnemyRetreat;
                        stage = BattleStage.EnemyRetreat;
                    }
                    if (pFleet.NumShips <= 0)
                    {
                        stage = BattleStage.Defeat;
                    }
                    break;
                //player attack
                case BattleStage.PlayerAttack:
                    if (fighting == true)
                    {
                        playerAttack();
                        stage = BattleStage.EnemyAttack;
                    }
                    else
                    {
                        playerRetreat();
                        lastStage = BattleStage.PlayerRetreat;
                        stage = BattleStage.PlayerRetreat;
                    }
                    if (eFleet.NumShips <= 0)
                    {
                        stage = BattleStage.Victory;
                    }
                    break;
                //enemy retreat
                case BattleStage.EnemyRetreat:
                    if (eFleet.NumShips <= 0)
                    {
                        stage = BattleStage.Victory;
                    }
                    else
                    {
                        //go through and find empty and visible hexes
                        Hex toHex = eFleet.CurrentHex;
                        // The search starts at the direction opposite the player fleet. The clamp
                        // below catches a negative value.
                        int directionIndex = eFleet.CurrentHex.Neighbors.IndexOf(pFleet.CurrentHex) + eFleet.CurrentHex.Neighbors.Count / 2;
                        // Neighbour lists built by Board put index k + 3 on the opposite side of
                        // an interior hex with six neighbours; a player fleet that is not adjacent
                        // gives IndexOf −1, so with six neighbours the search starts at index 2.
                        directionIndex %= eFleet.CurrentHex.Neighbors.Count;
                        if (directionIndex < 0)
                        {
                            directionIndex = 0;
                        }
                        // found ends the loop; toHex starts on the fleet's own hex and stays there
                        // when no neighbour passes, which both triggers the second search and
                        // means the fleet does not move.
                        Boolean found = false;
                        // The sign flip and increment at the bottom of the loop make the offsets
                        // run +1, −1, +2, −2, +3 … around directionIndex.
                        int add = 1;
                        if (eFleet.CurrentHex.Neighbors.Count > 0)
                        {

                            toHex = eFleet.CurrentHex.Neighbors[directionIndex];
                            // A candidate passes only if it is visible, empty or held by an
                            // enemy-faction fleet, has no gate, and has no player fleet among its
                            // own neighbours.
                            while (!found)
                            {
                                if (!toHex.Invisible)
                                {
                                    if (toHex.Occupant == null || toHex.Occupant.Faction == ValbedorFaction.Enemy)
                                    {
                                        if (toHex.MyGate == null)
                                        {
                                            found = true;
                                            foreach (Hex neighborhex in toHex.Neighbors)
                                            {
                                                if (neighborhex.Occupant != null && neighborhex.Occupant.Faction == ValbedorFaction.Player)
                                                {
                                                    found = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    int newDir = (directionIndex + add) % eFleet.CurrentHex.Neighbors.Count;
                                    // newDir comes from %, so it never exceeds Count; it is
                                    // negative only when directionIndex + add < 0, and that ends
                                    // the search with the fleet staying put. With six neighbours
                                    // and directionIndex 0: index 0 is tried, then 1, then offset
                                    // −1 gives −1 and the search stops. Positive offsets wrap, so
                                    // some indices are visited twice before that point.
                                    if (newDir > eFleet.CurrentHex.Neighbors.Count || newDir < 0)
                                    {
                                        toHex = eFleet.CurrentHex;
                                        found = true;
                                    }
                                    else
                                    {
                                        toHex = eFleet.CurrentHex.Neighbors[newDir];
                                        add *= -1;
                                        if (add > 0) { add++; }
                                    }
                                }
                            }
                        }
                        // Recomputed because the first loop changed add; the pass below uses the
                        // same start and offset order but drops the test for player fleets next to
                        // the candidate.
                        directionIndex = eFleet.CurrentHex.Neighbors.IndexOf(pFleet.CurrentHex) + eFleet.CurrentHex.Neighbors.Count / 2;
                        directionIndex %= eFleet.CurrentHex.Neighbors.Count;
                        if (directionIndex < 0)
                        {
                            directionIndex = 0;
                        }
                        add = 1;
                        found = false;
                        // Entered only when the first pass left toHex on the fleet's own hex.
                        if (eFleet.CurrentHex.Equals(toHex))
                        {
                            if (eFleet.CurrentHex.Neighbors.Count > 0)
                            {

                                toHex = eFleet.CurrentHex.Neighbors[directionIndex];
                                while (!found)
                                {
                                    if (!toHex.Invisible)
                                    {
                                        if (toHex.Occupant == null || toHex.Occupant.Faction == ValbedorFaction.Enemy)
                                        {
                                            if (toHex.MyGate == null)
                                            {
                                                found = true;
                                                // With found set, continue just re-tests the loop
                                                // condition, leaving the loop with toHex on the
                                                // accepted neighbour.
                                                continue;
                                            }
                                        }
                                    }
                                    int newDir = (directionIndex + add) % eFleet.CurrentHex.Neighbors.Count;
                                    if (newDir > eFleet.CurrentHex.Neighbors.Count || newDir < 0)
                                    {
                                        toHex = eFleet.CurrentHex;
                                        found = true;
                                    }
                                    else
                                    {
                                        toHex = eFleet.CurrentHex.Neighbors[newDir];
                                        add *= -1;
                                        if (add > 0) { add++; }
                                    }
                                }
                            }
                        }

                        // A fleet above 20 ships sheds (ships − 20) / 4 ships with integer
                        // division; e.g. 60 ships shed 10, the fleet drops to 50, and whatever
                        // share is drawn for toHex is added back. This runs even when toHex is
                        // still the current hex.
                        if (eFleet.NumShips > smallFleetSize)
                        {
                            Collection<Hex> splitTo = new Collection<Hex>();
                            // Candidates are visible, gate-free neighbours of toHex that are empty
                            // or hold enemy fleets; the inner loop then drops any with a player
                            // fleet beside it, and Remove on a hex that was never added does
                            // nothing.
                            foreach (Hex hexes in toHex.Neighbors)
                            {
                                if (!hexes.Invisible)
                                {
                                    if (hexes.Occupant == null || hexes.Occupant.Faction == ValbedorFaction.Enemy)
                                    {
                                        if (hexes.MyGate == null)
                                        {
                                            splitTo.Add(hexes);
                                        }
                                    }
                                }
                                foreach (Hex neighborhexes in hexes.Neighbors)
                                {
                                    if (neighborhexes.Occupant != null && neighborhexes.Occupant.Faction == ValbedorFaction.Player)
                                    {
                                        splitTo.Remove(hexes);
                                        break;
                                    }
                                }
                            }
                            // toHex always receives a share; the hex being left can appear among
                            // toHex's neighbours and is taken out so no ships are placed back on
                            // it.
                            splitTo.Add(toHex);
                            if (eFleet.CurrentHex != toHex)
                            {
                                splitTo.Remove(eFleet.CurrentHex);
                            }
                            int[] splitNums = new int[splitTo.Count];
                            // Each shed ship picks a slot by walking j upward and stopping when a
                            // fresh NextDouble falls below (j + 1) / n, so slots are not equally
                            // likely: with n = 3 the chances are 1/3, 4/9 and 2/9.
                            for (int i = 0; i < (eFleet.NumShips - smallFleetSize) / 4; i++)
                            {
                                int choice = 0;
                                for (int j = 0; j < splitTo.Count; j++)
                                {
                                    if (rand.NextDouble() < (j + 1) * (1.0 / splitTo.Count))
                                    {
                                        break;
                                    }
                                    choice++;
                                }
                                splitNums[choice]++;
                            }
                            // The whole shed amount is subtracted first; the loop below returns
                            // toHex's share, so only the other shares really leave this fleet.
                            eFleet.NumShips -= (eFleet.NumShips - smallFleetSize) / 4;
                            // cases advances in step with the foreach, so splitNums[cases] is the
                            // count drawn for the hex being visited; both follow splitTo's order.
                            int cases = 0;
                            foreach (Hex hexes in splitTo)
                            {
                                if (splitNums[cases] > 0)
                                {
                                    if (hexes == toHex)
                                    {
                                        eFleet.NumShips += splitNums[cases];
                                    }
                                    else
                                    {
                                        // Every other non-zero share becomes a new enemy Fleet
                                        // built with this fleet's HitFreq, added to
                                        // ValbedorGame.eFleets and then placed with moveTo.
                                        Fleet newFleet = new Fleet(splitNums[cases], eFleet.HitFreq, new Hex(0, 0, 0, 0, 0, 0), ValbedorFaction.Enemy);
                                        ValbedorGame.eFleets.Add(newFleet);
                                        newFleet.moveTo(hexes);
                                    }
                                }
                                cases++;
                            }
                        }
                        // The fleet moves only to a different, visible hex; if both searches
                        // failed it stays where it is and only the fields below change.
                        if (eFleet.CurrentHex != toHex && !toHex.Invisible)
                        {
                            eFleet.moveTo(toHex);
                        }
                        // Reset whether or not a move happened.
                        eFleet.TurnsTilBoost = 10;
                         eFleet.Moved = true;
                        eFleet.TurnsTilBoost = 10;
                        stage = BattleStage.Ending;
                    }
              
                     break;
                //player retreat
                case BattleStage.PlayerRetreat:
                    if (pFleet.NumShips <= 0)
                    {
                        stage = BattleStage.Defeat;
                    }
                    else
                    {
                        Hex toHex = pFleet.CurrentHex;
                        // The start offset here is a fixed +3; that matches Count / 2 for six
                        // neighbours, and an enemy fleet that is not adjacent gives IndexOf −1, so
                        // the start is index 2.
                        int directionIndex = pFleet.CurrentHex.Neighbors.IndexOf(eFleet.CurrentHex) + 3;
                        directionIndex %= pFleet.CurrentHex.Neighbors.Count;
                        if (directionIndex < 0)
                        {
                            directionIndex = 0;
                        }
                        Boolean found = false;
                        int add = 1;
                        if (pFleet.CurrentHex.Neighbors.Count > 0)
                        {

                            toHex = pFleet.CurrentHex.Neighbors[directionIndex];
                            // Same acceptance rules and offset order as the enemy search, with the
                            // factions swapped: no enemy fleet may sit next to the chosen hex.
                            while (!found)
                            {
                                if (!toHex.Invisible)
                                {
                                    if (toHex.Occupant == null || toHex.Occupant.Faction == ValbedorFaction.Player)
                                    {
                                        if (toHex.MyGate == null)
                                        {
                                            found = true;
                                            foreach (Hex neighborhex in toHex.Neighbors)
                                            {
                                                if (neighborhex.Occupant != null && neighborhex.Occupant.Faction == ValbedorFaction.Enemy)
                                                {
                                                    found = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!found)
                                {
                                    int newDir = (directionIndex + add) % pFleet.CurrentHex.Neighbors.Count;
                                    if (newDir > pFleet.CurrentHex.Neighbors.Count || newDir < 0)
                                    {
                                        toHex = pFleet.CurrentHex;
                                        found = true;
                                    }
                                    else
                                    {
                                        toHex = pFleet.CurrentHex.Neighbors[newDir];
                                        add *= -1;
                                        if (add > 0) { add++; }
                                    }
                                }
                            }
                        }
                        // If the first search found nothing, this second search aims away from the
                        // enemy fleet and accepts any free, visible, gate-free neighbour.
                        directionIndex = pFleet.CurrentHex.Neighbors.IndexOf(eFleet.CurrentHex) + pFleet.CurrentHex.Neighbors.Count / 2;
                        directionIndex %= pFleet.CurrentHex.Neighbors.Count;
                        if (directionIndex < 0)
                        {
                            directionIndex = 0;
                        }
                        add = 1;
                        found = false;
                        // Entered only when the first pass left toHex on the player fleet's own
                        // hex.
                        if (pFleet.CurrentHex.Equals( toHex))
                        {
                            if (pFleet.CurrentHex.Neighbors.Count > 0)
                            {

                                toHex = pFleet.CurrentHex.Neighbors[directionIndex];
                                while (!found)
                                {
                                    if (!toHex.Invisible)
                                    {
                                        if (toHex.Occupant == null || toHex.Occupant.Faction == ValbedorFaction.Player)
                                        {
                                            if (toHex.MyGate == null)
                                            {
                                                found = true;
                                                continue;
                                            }
                                        }
                                    }
                                    int newDir = (directionIndex + add) % pFleet.CurrentHex.Neighbors.Count;
                                    if (newDir > pFleet.CurrentHex.Neighbors.Count || newDir < 0)
                                    {
                                        toHex = pFleet.CurrentHex;
                                        found = true;
                                    }
                                    else
                                    {
                                        toHex = pFleet.CurrentHex.Neighbors[newDir];
                                        add *= -1;
                                        if (add > 0) { add++; }
                                    }
                                }
                            }
                        }
                        // Unlike the enemy branch, ships split off here only when the player fleet
                        // is actually leaving its hex.
                        if (!toHex.Equals(pFleet.CurrentHex))
                        {
                            if (pFleet.NumShips > smallFleetSize)
                            {
                                // Same shedding rule as the enemy branch: (ships − 20) / 4 ships
                                // spread over open neighbours of toHex that have no enemy fleet
                                // beside them, plus toHex itself.
                                Collection<Hex> splitTo = new Collection<Hex>();
                                foreach (Hex hexes in toHex.Neighbors)
                                {
                                    if (!hexes.Invisible)
                                    {
                                        if (hexes.Occupant == null || hexes.Occupant.Faction == ValbedorFaction.Player)
                                        {
                                            if (hexes.MyGate == null)
                                            {
                                                splitTo.Add(hexes);
                                            }
                                        }
                                    }
                                    foreach (Hex neighborhexes in hexes.Neighbors)
                                    {
                                        if (neighborhexes.Occupant != null && neighborhexes.Occupant.Faction == ValbedorFaction.Enemy)
                                        {
                                            splitTo.Remove(hexes);
                                            break;
                                        }
                                    }
                                }
                                splitTo.Add(toHex);
                                if (!pFleet.CurrentHex.Equals(toHex))
                                {
                                    splitTo.Remove(pFleet.CurrentHex);
                                }
                                int[] splitNums = new int[splitTo.Count];
                                for (int i = 0; i < (pFleet.NumShips - smallFleetSize) / 4; i++)
                                {
                                    int choice = 0;
                                    for (int j = 0; j < splitTo.Count; j++)
                                    {
                                        if (rand.NextDouble() < (j + 1) * (1.0 / splitTo.Count))
                                        {
                                            break;
                                        }
                                        choice++;
                                    }
                                    splitNums[choice]++;
                                }
                                pFleet.NumShips -= (pFleet.NumShips - smallFleetSize) / 4;
                                int cases = 0;
                                foreach (Hex hexes in splitTo)
                                {
                                    if (splitNums[cases] > 0)
                                    {
                                        if (hexes.Equals(toHex))
                                        {
                                            pFleet.NumShips += splitNums[cases];
                                        }
                                        else
                                        {
                                            // Split-off player ships form new fleets added to
                                            // ValbedorGame.pFleets before moveTo places them.
                                            Fleet newFleet = new Fleet(splitNums[cases], pFleet.HitFreq, new Hex(0, 0, 0, 0, 0, 0), ValbedorFaction.Player);
                                            ValbedorGame.pFleets.Add(newFleet);
                                            newFleet.moveTo(hexes);
                                        }
                                    }
                                    cases++;
                                }
                            }

                        }
                        if (!pFleet.CurrentHex.Equals(toHex) && !toHex.Invisible)
                        {
                            pFleet.moveTo(toHex);
                        }
                        // Set whether or not the fleet moved, as in the enemy branch.
                        pFleet.TurnsTilBoost = 10;
                        pFleet.Moved = true;
                        stage = BattleStage.Ending;
                    }
                    break;
                //victory
                case BattleStage.Victory:
                    // Both branches free the beaten enemy fleet's hex and drop it from
                    // ValbedorGame.eFleets; the object stays reachable through EnemyFleet.
                    if (attacker == ValbedorFaction.Enemy)
                    {
                        eFleet.CurrentHex.Occupant = null;
                    }
                    else
                    {
                        eFleet.CurrentHex.Occupant = null;
                    }
                    ValbedorGame.eFleets.Remove(eFleet);
                    stage = BattleStage.Ending;
                    break;
                //defeat
                case BattleStage.Defeat:
                    // Both branches free the beaten player fleet's hex and drop it from
                    // ValbedorGame.pFleets.
                    if (attacker == ValbedorFaction.Enemy)
                    {
                        pFleet.CurrentHex.Occupant = null;
                    }
                    else
                    {
                        pFleet.CurrentHex.Occupant = null;
                    }
                    ValbedorGame.pFleets.Remove(pFleet);
                    stage = BattleStage.Ending;
                    break;
                //end battle
                case BattleStage.Ending:
                    // stage is not changed here, so every further call keeps returning true.
                    return true;
                default:
                    // Stages without a case, such as Beginning, return false and leave stage
                    // unchanged, so a battle set to one of them through Stage never advances.
                    return false;
            }
            return false;
        }

        //The following private methods produce aproximations of hit possibilities
        private void enemyFirstStrike()
        {
            lastDamage = 0;
            int num = smallFleetSize;
            if (eFleet.NumShips < smallFleetSize) { num = eFleet.NumShips; }
            for (int i = 0; i < num; i++)
                if (rand.NextDouble() <= eFleet.HitFreq * firstStrikeFactor)
                {
                    lastDamage++;
                }
            if (lastDamage > pFleet.NumShips)
            {
                lastDamage = pFleet.NumShips;
            }
            pFleet.NumShips -= lastDamage;
        }
        /// <summary>
        /// Mirror of enemyFirstStrike with the roles swapped.
        /// </summary>
        private void playerFirstStrike()
        {
            lastDamage = 0;
            int num = smallFleetSize;
            if (pFleet.NumShips < smallFleetSize) { num = pFleet.NumShips; }
            for (int i = 0; i < num; i++)
                if (rand.NextDouble() <= pFleet.HitFreq * firstStrikeFactor)
                {
                    lastDamage++;
                }
            if (lastDamage > eFleet.NumShips)
            {
                lastDamage = eFleet.NumShips;
            }
            eFleet.NumShips -= lastDamage;
        }

        /// <summary>
        /// Up to 100 ships fire at the full HitFreq and each ship past 100 at one tenth of it;
        /// kills are then capped at the enemy's ship count.
        /// </summary>
        private void playerAttack()
        {
            lastDamage = 0;
            if (pFleet.NumShips <= largeFleetSize)
            {
                for (int i = 0; i < pFleet.NumShips; i++)
                {
                    if (rand.NextDouble() <= pFleet.HitFreq)
                    {
                        lastDamage++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < largeFleetSize; i++)
                {
                    if (rand.NextDouble() <= pFleet.HitFreq)
                    {
                        lastDamage++;
                    }
                }
                for (int i = 0; i < pFleet.NumShips - largeFleetSize; i++)
                {
                    if (rand.NextDouble() <= pFleet.HitFreq * largeFleetCrowdingFactor)
                    {
                        lastDamage++;
                    }
                }
            }
            if (lastDamage > eFleet.NumShips)
            {
                lastDamage = eFleet.NumShips;
            }
            eFleet.NumShips -= lastDamage;
        }

        /// <summary>
        /// Same rule for the enemy; its &lt; test and playerAttack's &lt;= give the same result at
        /// exactly 100 ships, because the crowded loop then runs zero times.
        /// </summary>
        private void enemyAttack()
        {
            lastDamage = 0;
            if (eFleet.NumShips < largeFleetSize)
            {
                for (int i = 0; i < eFleet.NumShips; i++)
                {
                    if (rand.NextDouble() <= eFleet.HitFreq)
                    {
                        lastDamage++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < largeFleetSize; i++)
                {
                    if (rand.NextDouble() <= eFleet.HitFreq)
                    {
                        lastDamage++;
                    }
                }
                for (int i = 0; i < eFleet.NumShips - largeFleetSize; i++)
                {
                    if (rand.NextDouble() <= eFleet.HitFreq * largeFleetCrowdingFactor)
                    {
                        lastDamage++;
                    }
                }
            }
            if (lastDamage > pFleet.NumShips)
            {
                lastDamage = pFleet.NumShips;
            }
            pFleet.NumShips -= lastDamage;
        }

        /// <summary>
        /// Every enemy ship fires at a tenth of its hit chance. The cap lets a retreating player
        /// fleet above 20 ships fall to no fewer than 20, and one with 20 or fewer loses nothing
        /// because the negative cap is raised to 0. Example: 30 retreating ships against 100
        /// pursuers at 0.5 expect 5 kills, at most 10.
        /// </summary>
        private void playerRetreat()
        {
            lastDamage = 0;
            for (int i = 0; i < eFleet.NumShips; i++)
            {
                if (rand.NextDouble() <= eFleet.HitFreq * retreatAttackFactor)
                {
                    lastDamage++;
                }
            }
            //keep hit under control
            if (lastDamage > pFleet.NumShips - smallFleetSize)
            {
                lastDamage = pFleet.NumShips - smallFleetSize;
            }
            if (lastDamage < 0)
            {
                lastDamage = 0;
            }
            pFleet.NumShips -= lastDamage;
        }

        /// <summary>
        /// Mirror of playerRetreat: player fire at a tenth of its hit chance, with the enemy kept
        /// at no fewer than 20 ships by this step.
        /// </summary>
        private void enemyRetreat()
        {
            lastDamage = 0;
            for (int i = 0; i < pFleet.NumShips; i++)
            {
                if (rand.NextDouble() <= pFleet.HitFreq * retreatAttackFactor)
                {
                    lastDamage++;
                }
            }
            //keep hit under control
            if (lastDamage > eFleet.NumShips - smallFleetSize)
            {
                lastDamage = eFleet.NumShips - smallFleetSize;
            }
            if (lastDamage < 0)
            {
                lastDamage = 0;
            }
            eFleet.NumShips -= lastDamage;
        }
        //Below are bunch of getter/setters
        public Fleet PlayerFleet
        {
            get { return pFleet; }
        }
        public Fleet EnemyFleet
        {
            get { return eFleet; }
        }
        public ValbedorFaction AttackerFaction
        {
            get { return attacker; }
        }
        /// <summary>
        /// Settable from outside, which sends the next updateBattle call to any chosen stage.
        /// </summary>
        public BattleStage Stage
        {
            get { return stage; }
            set { stage = value; }
        }
        /// <summary>
        /// Settable from outside; updateBattle overwrites it at the start of every call.
        /// </summary>
        public BattleStage LastStage
        {
            get { return lastStage; }
            set { lastStage = value; }
        }
    }
}

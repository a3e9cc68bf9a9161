/*
 * Builds the options menu. On every setting entry, select and right step the value forward and
 * left steps it back, and each change is written straight into the static GameOptions fields.
 * After any change the handler calls SetMenuEntryText, which rebuilds all labels from GameOptions
 * so they match the stored values. Player count and player type are coupled: each count owns a
 * range of indexes into playertypes (1 player: 9; 2: 0-1; 3: 2-4; 4: 5-8), and both handlers pull
 * the type back into the current count's range. In trial mode any change to the count sets it to
 * 2.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Puzzle_Pandemonium
{
    internal class OptionsMenuScreen : MenuScreen
    {


        MenuEntry numplayersMenuEntry;
        MenuEntry playerTypeMenuEntry;

        MenuEntry musicMenuEntry;
        MenuEntry tauntMenuEntry;
        MenuEntry volumeMenuEntry;
        MenuEntry tauntvolumeMenuEntry;
        MenuEntry soundvolumeMenuEntry;

        MenuEntry speedMenuEntry;
        MenuEntry backgroundtypeMenuEntry;


        /// <summary>
        /// Label tables indexed by GameOptions.currentMusic, currentTaunt, backgroundtype and
        /// playerType. An index outside a table makes SetMenuEntryText throw, so the wrap bounds in
        /// the handlers must match the lengths 7, 3, 4 and 10.
        /// </summary>
        static string[] musics = { "All", "Disco Night at the Orrery", "40 ft. Steel Homunculi", "Bamboo Circuit", "Current Directions", "The Path We Walk", "No Music" };
        static string[] taunts = { "No Taunts" ,"Tones", "Cheesy Taunts" };
        static string[] backgrounds = { "All", "Notes", "Blocks", "Receding Blocks" };
        /// <summary>
        /// Grouped by player count: indexes 0-1 have two players, 2-4 three, 5-8 four and 9 one.
        /// The count and type handlers rely on this order.
        /// </summary>
        static string[] playertypes = { "Human-Human", "Human-AI", "Human-Human-Human", "Human-Human-AI", "Human-AI-AI",
                            "Human-Human-Human-Human", "Human-Human-Human-AI", "Human-Human-AI-AI", "Human-AI-AI-AI", "Human" };



        public OptionsMenuScreen()
            : base("Options")
        {

            // Entries start with empty text and get their labels from SetMenuEntryText below,
            // which needs them all created first.
            numplayersMenuEntry = new MenuEntry(string.Empty);
            playerTypeMenuEntry = new MenuEntry(string.Empty);

            musicMenuEntry = new MenuEntry(string.Empty);
            tauntMenuEntry = new MenuEntry(string.Empty);
            volumeMenuEntry = new MenuEntry(string.Empty);
            tauntvolumeMenuEntry = new MenuEntry(string.Empty);
            soundvolumeMenuEntry = new MenuEntry(string.Empty);

            speedMenuEntry = new MenuEntry(string.Empty);
            backgroundtypeMenuEntry = new MenuEntry(string.Empty);


            SetMenuEntryText();

            MenuEntry backMenuEntry = new MenuEntry("Back");

            numplayersMenuEntry.Selected += NumplayersMenuEntrySelected;
            numplayersMenuEntry.SelectedLeft += NumplayersMenuEntrySelectedLeft;
            // Right uses the same handler as select, so both step forward; left has its own
            // backward handler. The same pattern repeats for each setting.
            numplayersMenuEntry.SelectedRight += NumplayersMenuEntrySelected;
            musicMenuEntry.Selected += MusicMenuEntrySelected;
            musicMenuEntry.SelectedLeft += MusicMenuEntrySelectedLeft;
            musicMenuEntry.SelectedRight += MusicMenuEntrySelected;
            
            tauntMenuEntry.Selected += TauntMenuEntrySelected;
            tauntMenuEntry.SelectedLeft += TauntMenuEntrySelectedLeft;
            tauntMenuEntry.SelectedRight += TauntMenuEntrySelected;
            speedMenuEntry.Selected += SpeedMenuEntrySelected;
            speedMenuEntry.SelectedLeft += SpeedMenuEntrySelectedLeft;
            speedMenuEntry.SelectedRight += SpeedMenuEntrySelected;
            volumeMenuEntry.Selected += VolumeMenuEntrySelected;
            volumeMenuEntry.SelectedLeft += VolumeMenuEntrySelectedLeft;
            volumeMenuEntry.SelectedRight += VolumeMenuEntrySelected;
            tauntvolumeMenuEntry.Selected += TauntVolumeMenuEntrySelected;
            tauntvolumeMenuEntry.SelectedLeft += TauntVolumeMenuEntrySelectedLeft;
            tauntvolumeMenuEntry.SelectedRight += TauntVolumeMenuEntrySelected;
            soundvolumeMenuEntry.Selected += SoundVolumeMenuEntrySelected;
            soundvolumeMenuEntry.SelectedLeft += SoundVolumeMenuEntrySelectedLeft;
            soundvolumeMenuEntry.SelectedRight += SoundVolumeMenuEntrySelected;
            playerTypeMenuEntry.Selected += PlayerTypeMenuEntrySelected;
            playerTypeMenuEntry.SelectedLeft += PlayerTypeMenuEntrySelectedLeft;
            playerTypeMenuEntry.SelectedRight += PlayerTypeMenuEntrySelected;
            backgroundtypeMenuEntry.Selected += backgroundtypeMenuEntrySelected;
            backgroundtypeMenuEntry.SelectedLeft += backgroundtypeMenuEntrySelectedLeft;
            backgroundtypeMenuEntry.SelectedRight += backgroundtypeMenuEntrySelected;



            backMenuEntry.Selected += OnCancel;

            // The order of addition is the order shown on screen, with Back last.
            MenuEntries.Add(numplayersMenuEntry);
            MenuEntries.Add(playerTypeMenuEntry);
            MenuEntries.Add(musicMenuEntry);
            MenuEntries.Add(tauntMenuEntry);
            MenuEntries.Add(volumeMenuEntry);
            MenuEntries.Add(tauntvolumeMenuEntry);
            MenuEntries.Add(soundvolumeMenuEntry);
            MenuEntries.Add(speedMenuEntry);
            MenuEntries.Add(backgroundtypeMenuEntry);
            MenuEntries.Add(backMenuEntry);


        }


        void SetMenuEntryText()
        {
           string trialmode;
            // The suffix tells trial users the player count is capped; the count handlers enforce
            // the cap by forcing 2.
            if (Guide.IsTrialMode)
            {
                trialmode = " (limit 2 trial mode, 4 normal)";
            }
            else
            {
                trialmode = "";
            }


            numplayersMenuEntry.Text = "Number of players : " + GameOptions.numberOfPlayers + trialmode;

            musicMenuEntry.Text = "Music : " + musics[GameOptions.currentMusic];
            tauntMenuEntry.Text = "Taunts : " + taunts[GameOptions.currentTaunt];
            // Volumes are floats stepped by 0.1, and the added 0.01 absorbs rounding drift before
            // truncation. For example, 0.29999998 gives (int)3.0999998 = 3 instead of 2.
            volumeMenuEntry.Text = "Volume : " + (int)((GameOptions.volume +.01)* 10);
            soundvolumeMenuEntry.Text = "Effect Volume : " + (int)((GameOptions.soundvolume +.01)* 10);
            tauntvolumeMenuEntry.Text = "Taunt Volume : " + (int)((GameOptions.tauntvolume +.01)* 10);
            

            speedMenuEntry.Text = "Level : " + GameOptions.level;
            playerTypeMenuEntry.Text = "Player Type : " + playertypes[GameOptions.playerType];

            backgroundtypeMenuEntry.Text = "Background : " + backgrounds[GameOptions.backgroundtype];
            
        }

        void NumplayersMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Steps up from 1 to 4 and wraps back to 1; trial mode then overrides any result with
            // 2.
            GameOptions.numberOfPlayers = GameOptions.numberOfPlayers + 1;
            if (GameOptions.numberOfPlayers > 4)
            {
                GameOptions.numberOfPlayers = 1;
            }

            if (Guide.IsTrialMode)
            {
                GameOptions.numberOfPlayers = 2;
            }

            // Clamps the player type into the current count's range. Going from 2 players with
            // type 1 to 3 players, 1 < 2 gives type 4. From 3 players with type 4 to 4 players
            // gives 8, and from 1 player (type 9) to 2 gives 0.
            if (GameOptions.numberOfPlayers == 1)
            {
                GameOptions.playerType = 9;
            }
            if (GameOptions.numberOfPlayers == 2 && GameOptions.playerType > 1)
            {
                GameOptions.playerType = 0;
            }
            if (GameOptions.numberOfPlayers == 3)
            {
                if (GameOptions.playerType > 4)
                {
                    GameOptions.playerType = 2;
                }
                if (GameOptions.playerType < 2)
                {
                    GameOptions.playerType = 4;
                }
            }
            if (GameOptions.numberOfPlayers == 4)
            {
                if (GameOptions.playerType > 8)
                {
                    GameOptions.playerType = 5;
                }

                if (GameOptions.playerType < 5)
                {
                    GameOptions.playerType = 8;
                }
            }
            SetMenuEntryText();
        }
        void NumplayersMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            // Mirror of the forward handler: steps down, wraps 1 back to 4, then forces 2 in trial
            // mode.
            GameOptions.numberOfPlayers = GameOptions.numberOfPlayers - 1;
            if (GameOptions.numberOfPlayers < 1)
            {
                GameOptions.numberOfPlayers = 4;
            }

            if (Guide.IsTrialMode)
            {
                GameOptions.numberOfPlayers = 2;
            }

            // Same clamping as the forward handler. For example, going from 1 player (type 9) back
            // to 4 players, 9 > 8 gives type 5.
            if (GameOptions.numberOfPlayers == 1)
            {
                GameOptions.playerType = 9;
            }
            if (GameOptions.numberOfPlayers == 2 && GameOptions.playerType > 1)
            {
                GameOptions.playerType = 0;
            }
            if (GameOptions.numberOfPlayers == 3)
            {
                if (GameOptions.playerType > 4)
                {
                    GameOptions.playerType = 2;
                }
                if (GameOptions.playerType < 2)
                {
                    GameOptions.playerType = 4;
                }
            }
            if (GameOptions.numberOfPlayers == 4)
            {
                if (GameOptions.playerType > 8)
                {
                    GameOptions.playerType = 5;
                }

                if (GameOptions.playerType < 5)
                {
                    GameOptions.playerType = 8;
                }
            }
            SetMenuEntryText();
        }

        void MusicMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Modulo wraps past the last entry to index 0; the left handler wraps below 0 to the
            // last index by hand.
            GameOptions.currentMusic = (GameOptions.currentMusic + 1) % musics.Length;

            SetMenuEntryText();  
        }
        void MusicMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
   
            GameOptions.currentMusic = GameOptions.currentMusic - 1;
            if (GameOptions.currentMusic < 0)
            {
                GameOptions.currentMusic = musics.Length - 1;
            }
            SetMenuEntryText();
  
        }

        void TauntMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles through the three taunt settings with the same wrap as the music entry.
            GameOptions.currentTaunt = (GameOptions.currentTaunt + 1) % taunts.Length;

            SetMenuEntryText();
        }
        void TauntMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {

            GameOptions.currentTaunt = GameOptions.currentTaunt - 1;
            if (GameOptions.currentTaunt < 0)
            {
                GameOptions.currentTaunt = taunts.Length - 1;
            }
            SetMenuEntryText();

        }

        void SpeedMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Level cycles from 1 to 10; stepping past 10 returns to 1.
            GameOptions.level = GameOptions.level + 1;
            if (GameOptions.level > 10)
            {
                GameOptions.level = 1;
            }
            SetMenuEntryText();
        }
        void SpeedMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            // Below 1 wraps to 10, mirroring the forward step.
            GameOptions.level = GameOptions.level - 1;
            if (GameOptions.level < 1)
            {
                GameOptions.level = 10;
            }
            SetMenuEntryText();
        }

        void VolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.volume = GameOptions.volume + .1f;
            // The 1.05 threshold, rather than 1, tolerates float drift. Both 1.0 plus 0.1 and
            // 0.99999994 plus 0.1 land above it and wrap to 0.
            if (GameOptions.volume > 1.05f)
            {
                GameOptions.volume = 0;
            }
            SetMenuEntryText();
        }
        void VolumeMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.volume = GameOptions.volume - .1f;
            // Stepping below 0 gives about -0.1, which is past the -0.05 threshold, so it wraps to
            // 1. A value only slightly below 0 from drift stays put and still displays as 0.
            if (GameOptions.volume < -.05f)
            {
                GameOptions.volume = 1;
            }
            SetMenuEntryText();
        }

        void TauntVolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.tauntvolume = GameOptions.tauntvolume + .1f;
            // Same 0-to-1 cycle with drift margin as the main volume.
            if (GameOptions.tauntvolume > 1.05f)
            {
                GameOptions.tauntvolume = 0;
            }
            SetMenuEntryText();
        }
        void TauntVolumeMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            // Below -0.05 wraps to full volume, as for the main volume.
            GameOptions.tauntvolume = GameOptions.tauntvolume - .1f;
            if (GameOptions.tauntvolume < -.05f)
            {
                GameOptions.tauntvolume = 1;
            }
            SetMenuEntryText();
        }


        void SoundVolumeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Effect volume follows the same forward cycle as the other two volumes.
            GameOptions.soundvolume = GameOptions.soundvolume + 0.1f;
            if (GameOptions.soundvolume > 1.05f)
            {
                GameOptions.soundvolume = 0;
            }
            SetMenuEntryText();
        }
        void SoundVolumeMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            // Wraps to 1 below -0.05, matching the other volume entries.
            GameOptions.soundvolume = GameOptions.soundvolume - 0.1f;
            if (GameOptions.soundvolume < -.05f)
            {
                GameOptions.soundvolume = 1f;
            }
            SetMenuEntryText();
        }

        void backgroundtypeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.backgroundtype= GameOptions.backgroundtype+ 1;
            // The bound 3 is the last index of backgrounds and must change along with that table.
            if (GameOptions.backgroundtype > 3)
            {
                GameOptions.backgroundtype= 0;
            }
            SetMenuEntryText();
        }
        void backgroundtypeMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            GameOptions.backgroundtype= GameOptions.backgroundtype- 1;
            // Below 0 wraps to the last background, index 3.
            if (GameOptions.backgroundtype< 0)
            {
                GameOptions.backgroundtype= 3;
            }
            SetMenuEntryText();
        }

        void PlayerTypeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // After the increment only the upper bound of each count's range is checked, so the
            // type must already lie inside the range. For example, 3 players with type 4 becomes
            // 5, which is above 4, so it wraps to 2.
            GameOptions.playerType++;

            if (GameOptions.numberOfPlayers == 1)
            {
                 // With one player the only valid type is 9, so stepping has no effect.
                 GameOptions.playerType = 9;
            }
            if (GameOptions.numberOfPlayers == 2 && GameOptions.playerType > 1)
            {
                GameOptions.playerType = 0;
            }
            if (GameOptions.numberOfPlayers == 2 && GameOptions.playerType > 1)
            {
                GameOptions.playerType = 0;
            }
            if (GameOptions.numberOfPlayers == 3 && GameOptions.playerType > 4)
            {
                GameOptions.playerType = 2;
            }
            if (GameOptions.numberOfPlayers == 4 && GameOptions.playerType > 8)
            {
                GameOptions.playerType = 5;
            }
            SetMenuEntryText();
        }
        void PlayerTypeMenuEntrySelectedLeft(object sender, PlayerIndexEventArgs e)
        {
            // Decrements, then wraps to the top of the count's range. For example, 4 players with
            // type 5 becomes 4, which is below 5, so it wraps to 8.
            GameOptions.playerType--;

            if (GameOptions.numberOfPlayers == 1)
            {
                 GameOptions.playerType = 9;
            }
            if (GameOptions.numberOfPlayers == 2 && GameOptions.playerType < 0)
            {
                GameOptions.playerType = 1;
            }
            if (GameOptions.numberOfPlayers == 3 && GameOptions.playerType < 2)
            {
                GameOptions.playerType = 4;
            }
            if (GameOptions.numberOfPlayers == 4 && GameOptions.playerType < 5)
            {
                GameOptions.playerType = 8;
            }
            SetMenuEntryText();
        }



    }
}

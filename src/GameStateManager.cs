/*
 * A small state machine that Update drives once per frame from an Input snapshot, moving between
 * the menu, play, pause, high score and credits states. Update returns false only when Quit is
 * chosen; every other path returns true. Escape in play and the right mouse button in play and
 * pause act on release: the first frame the input is down sets a latch, and the state changes on
 * the first frame it is up again. The sound flags are only ever set to true by this class after
 * construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using LightningCommand.Screens;

namespace LightningCommand
{
    /// <summary>
    /// The reset state is entered when Play is chosen, and nothing in Update moves out of it.
    /// </summary>
    internal enum eGameState
    {
        menu,
        reset,
        play,
        pause,
        highscore,
        credits
    }

    /// <summary>
    /// begin and end lie outside the selectable range play..quit and exist only so that stepping
    /// past either end can be detected and wrapped.
    /// </summary>
    internal enum eMenuItem
    {
        begin,
        play,
        highscore,
        credits,
        quit,
        end
    }

    public enum eSound
    {
        click,
        activate,
        lightning,
        explosion,
        howle,
        ambient
    }

    class GameStateManager
    {
        public eGameState state;
        public bool isSoundClick;
        public bool isSoundActivate;
        public bool isSoundHowle;

        public eMenuItem menuItem = eMenuItem.play;

        /// <summary>
        /// Press latches: each is set while its key or button is held and cleared when the action
        /// fires on release.
        /// </summary>
        private bool isSelectUp;
        private bool isSelectDown;
        private bool isEscape;
        private bool isClicked;

        public GameStateManager()
        {
            isSoundClick = false;
            isSoundActivate = false;
            isSoundHowle = false;
        }

        public bool Update(Input input)
        {
            switch (state)
            {
                case eGameState.play:
                    // The move to the menu happens on the frame Escape is let go, not while it is
                    // held.
                    if (input.escape && !isEscape)
                    {
                        isEscape = true;
                    }
                    if (!input.escape && isEscape) 
                    {
                        state = eGameState.menu;
                        isEscape = false;
                    }
                    // The pause case shares isClicked with this one, so each press-and-release of
                    // the right button gives exactly one toggle between play and pause.
                    if(input.rightClick == ButtonState.Pressed && !isClicked) 
                    {
                        isClicked = true;
                    }
                    if(input.rightClick == ButtonState.Released && isClicked)
                    {
                        state = eGameState.pause;
                        isClicked = false;
                    }
                    break;

                case eGameState.pause:
                    if (input.rightClick == ButtonState.Pressed && !isClicked)
                    {
                        isClicked = true;
                    }
                    if (input.rightClick == ButtonState.Released && isClicked)
                    {
                        state = eGameState.play;
                        isClicked = false;
                    }
                    break;

                case eGameState.menu:
                    // Wrap example: with Play selected (1), releasing Up gives begin (0), which
                    // the check below turns into Quit (4); stepping down from Quit gives end (5),
                    // which becomes Play.
                    if (input.upArrow  && !isSelectUp) 
                    {
                        isSelectUp = true;
                    }
                    if (!input.upArrow && isSelectUp) 
                    {
                        menuItem--;
                        isSelectUp = false;
                        isSoundClick = true;
                    }
                    if (input.downArrow  && !isSelectDown) 
                    {
                        isSelectDown = true;
                    }
                    if (!input.downArrow && isSelectDown) 
                    {
                        menuItem++;
                        isSelectDown = false;
                        isSoundClick = true;
                    }
                    if (menuItem == eMenuItem.begin) 
                    {
                        menuItem = eMenuItem.quit;
                    }
                    if ( menuItem == eMenuItem.end) 
                    {
                        menuItem = eMenuItem.play;
                    }
                    // Enter is read as a level, not a release, so the choice acts on the first
                    // frame Enter is seen down while in the menu.
                    if (input.select) 
                    {
                        switch (menuItem)
                        {
                            case eMenuItem.play:
                                isSoundActivate = true;
                                state = eGameState.reset;                                 
                                break;
                            case eMenuItem.highscore:
                                isSoundHowle = true;
                                state = eGameState.highscore;                                
                                break;
                            case eMenuItem.credits:
                                isSoundHowle = true;
                                state = eGameState.credits;                                
                                break;
                            case eMenuItem.quit:                                
                                return false;
                        }
                        
                    }
                    break;

                case eGameState.highscore:
                    // Escape is read as a level here, so leaving these screens happens on the
                    // first frame it is down.
                    if (input.escape)
                    {
                        state = eGameState.menu;
                    }
                    break;

                case eGameState.credits:
                    if (input.escape)  
                    {
                        state = eGameState.menu;
                    }
                    break;
            }
            return true;
        }
    }
}

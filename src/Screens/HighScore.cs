/*
 * Keeps a table of up to four names and scores, sorted from highest score, and stores it in
 * highScores.txt as name lines, a blank line, then score lines in the same order. The constructor
 * loads the file. SortNewEntry puts a new score in its sorted place and marks that row for
 * initials. Update then edits the three initials from the arrow keys, and on Enter it stores them
 * and writes the file again. Draw lists the rows and shows the row being edited live in yellow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using LightningCommand.Graphics;


namespace LightningCommand.Screens
{
    class HighScore
    {
        int maxScores = 4;
        private List<string> names;
        private List<int> scores;
        private bool isAskingName;
        int newEntryIndex;
        int alphaIndex;
        int initialIndex;
        public float updateInterval;
        /// <summary>
        /// There are 27 entries, at indices 0..26, with '.' last; the wrap checks in Update rely on
        /// 26 being the last index.
        /// </summary>
        char[] alphas = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z', '.' };
        char initials0 = '.';
        char initials1 = '.';
        char initials2 = '.';

        public HighScore()
        {
            names = new List<string>();
            scores = new List<int>();
            // OpenOrCreate makes an empty file on the first run, so the first ReadLine returns
            // null and both lists stay empty.
            FileStream inFile = new FileStream("highScores.txt", FileMode.OpenOrCreate, FileAccess.Read);
            using (StreamReader reader = new StreamReader(inFile, Encoding.UTF8))
            {
                string line;
                line = reader.ReadLine();
                if (line != null)
                {
                    names.Add(line);
                    // Names are read up to the blank separator line that WriteScores writes; the
                    // remaining lines are read as scores.
                    while((line = reader.ReadLine()) != "")
                    {
                        names.Add(line);
                    }
                    while ((line = reader.ReadLine()) != null)
                    {
                        // A score line that is not a whole number makes Convert.ToInt32 throw
                        // FormatException.
                        scores.Add(Convert.ToInt32(line));
                    }
                }
            }
        }

        public void WriteScores()
        {
            FileStream outFile = new FileStream("highScores.txt", FileMode.Create, FileAccess.Write);

            using (StreamWriter writer = new StreamWriter(outFile, Encoding.UTF8))
            {
                foreach(string n in names)
                {
                    // A name not yet given initials is saved as "...", so an empty name can never
                    // be read back as the blank separator line.
                    if(n == "") 
                    {
                        writer.WriteLine("...");
                        continue;
                    }
                    writer.WriteLine(n);
                }
                if (names.Count > 0) { writer.WriteLine(""); }
                foreach(int i in scores)
                {
                    writer.WriteLine(i);
                }
            }
        }

        /// <summary>
        /// match counts the leading scores that are at least newScore, so a tie goes below the
        /// existing score. Example: with [90,70,50,30] and new score 60, match is 2; the list is
        /// full, so 50 shifts down over 30 and the result is [90,70,60,50]. With [90,70,50] the
        /// last score is first copied to a new slot, giving [90,70,60,50].
        /// </summary>
        public void SortNewEntry(int newScore)
        {
            int match = 0;
            foreach(int s in scores)
            {
                if(newScore > s) { break; }
                match++;
            }
            if(match < scores.Count)
            {
                int matchTemp = scores.Count - 1;
                if(scores.Count < maxScores)
                {
                    names.Add(names[matchTemp]);
                    scores.Add(scores[matchTemp]);
                }
                while(match != matchTemp)
                {
                    names[matchTemp] = names[matchTemp - 1];
                    scores[matchTemp] = scores[matchTemp - 1];
                    matchTemp--;
                }
                names[match] = "";
                scores[match] = newScore;
                newEntryIndex = match;
                isAskingName = true;

            }
            // A score lower than every stored score is added at the bottom only if there is room;
            // otherwise nothing changes and no initials are asked for.
            if(match == scores.Count)
            {
                if(scores.Count < maxScores) 
                {
                    newEntryIndex = match;
                    isAskingName = true;
                    names.Add("");
                    scores.Add(newScore);
                }
            }
        }

        public void Update(Input input)
        {
            if (isAskingName)
            {
                // The arrow flags are true on every call while a key is held, so the letter or
                // position keeps moving on each call for as long as the key stays down.
                if (input.downArrow) { alphaIndex++; }
                if (input.upArrow) { alphaIndex--; }
                if (input.leftArrow) { initialIndex--; }
                if (input.rightArrow) { initialIndex++; }
                if (alphaIndex < 0) { alphaIndex = 26; }
                if (alphaIndex > 26) { alphaIndex = 0; }
                if (initialIndex > 2) { initialIndex = 0; }
                if (initialIndex < 0) { initialIndex = 2; }
                // alphaIndex is shared by all three positions, so moving to another position at
                // once gives it the current letter. For example, after setting the first initial
                // to 'C', pressing Right also makes the second initial 'C'.
                if (initialIndex == 0) { initials0 = alphas[alphaIndex]; }
                if (initialIndex == 1) { initials1 = alphas[alphaIndex]; }
                if (initialIndex == 2) { initials2 = alphas[alphaIndex]; }

                if (input.select && isAskingName)
                {
                    isAskingName = false;
                    // The "" operands make this string concatenation; adding the chars on their
                    // own would add their numeric codes.
                    names[newEntryIndex] = initials0 + "" + initials1 + "" + initials2;
                    WriteScores();
                }
            }
        }

        public void Draw(SpriteBatch spritebatch, SpriteFont font, SpriteFont font_small)
        {
            // The offset is added before each row is drawn, so the first row appears at y 170, not
            // 140.
            Vector2 position_n = new Vector2(270, 140);
            Vector2 position_s = new Vector2(420, 140);
            Vector2 offset = new Vector2(0, 30);

            for (int i = 0; i < names.Count; i++)
            {
                if (newEntryIndex == i && isAskingName)
                {
                    spritebatch.DrawString(font, "" + initials0 + initials1 + initials2, position_n += offset, Color.Yellow);
                }
                else
                {
                    spritebatch.DrawString(font, names[i], position_n += offset, Color.White);
                }
                spritebatch.DrawString(font, "" + scores[i], position_s += offset, Color.White);
            }
            spritebatch.DrawString(font_small, "Up / Down Arrow : Scroll Alpha Characters", new Vector2(365f, 530f), Color.White);
            spritebatch.DrawString(font_small, "Left / Right Arrow : Advance Character Position", new Vector2(363f, 545f), Color.White);
            spritebatch.DrawString(font_small, "Enter Key : Accept Final Initials", new Vector2(408f, 560f), Color.White);
            spritebatch.DrawString(font_small, "Escape Key : Back to Main menu", new Vector2(398f, 575f), Color.White);
        }
    }
}

/*
 * Draws numbers and text on screen as one sprite per character, cut from a texture atlas. Numbers
 * use a fixed pool of digit sprites that CreateNumberFont builds once and DisplayNumber moves and
 * retextures. Strings need CreateAlphaFont first; DisplayString then starts DisplayStringCR as a
 * coroutine, which splits the text into lines with CalculateLine, finds each glyph cell with
 * CharOffset and creates a new sprite per visible character into letters. Loop counters and pen
 * positions are fields shared by these methods, and bStop, rendering and destroyed let a new
 * request or Destroy halt a render in progress.
 */
using System;
using System.Collections;
using UnityEngine;

public class BitmapFont
{
    public Main main;
    SpriteManager smUI;
    public SpriteObject[] soNums;
    /// <summary>
    /// Seconds to wait after each letter sprite in DisplayStringCR; zero or less lays out a string
    /// without per-letter pauses.
    /// </summary>
    public float typeSpeed = 0.05f;

    /// <summary>
    /// Last string passed to DisplayNumber, kept before truncation; an identical call returns
    /// early, and Show uses its length to keep unused digit slots hidden.
    /// </summary>
    public string currentNum;

    int numDigits;

    public TextJustify textJustify;

    /// <summary>
    /// When set, DisplayStringCR runs a line-counting pass first and shifts the text down to center
    /// it within boundHeight.
    /// </summary>
    public bool VCenter;

    /// <summary>
    /// Atlas position of the glyph grid's first cell and the size of one cell; CharOffset adds cell
    /// multiples to this origin.
    /// </summary>
    int texX;
    int texY;
    int cellWidth;
    int cellHeight;
    /// <summary>
    /// Sprites created for the current string, in creation order; ClearLetters destroys and empties
    /// it.
    /// </summary>
    public System.Collections.ArrayList letters;
    /// <summary>
    /// Horizontal advance of the character being laid out: 5 for a comma, 9 otherwise.
    /// </summary>
    int charSpace;

    /// <summary>
    /// Scratch cell offset that CharOffset overwrites for each glyph just before its sprite is
    /// created.
    /// </summary>
    BitmapFontOffset bfo = new BitmapFontOffset();

    public bool hidden;
    /// <summary>
    /// True while DisplayStringCR is laying out sprites; a newer coroutine waits for it to clear.
    /// </summary>
    public bool rendering;

    /// <summary>
    /// A zero width turns off wrapping; the height is read only for vertical centering.
    /// </summary>
    int boundWidth;
    int boundHeight;

    /// <summary>
    /// Scratch state kept in fields and shared across methods: i is DisplayNumber's slot index and
    /// also the character cursor CalculateLine carries from one call to the next.
    /// </summary>
    int i;
    int di;
    float w;
    char c;
    int si;
    SpriteObject so;

    public bool destroyed;

    /// <summary>
    /// Set by DisplayString to ask a running DisplayStringCR to stop at its next check; cleared
    /// when the new render begins.
    /// </summary>
    public bool bStop;
    public string text;
    /// <summary>
    /// Pen x and y, the line's measured right edge used for centering, and the look-ahead end of
    /// the current word.
    /// </summary>
    int sx, sy, sx2, sxTemp;
    /// <summary>
    /// Horizontal shift added to every letter of a line; nonzero only when centering.
    /// </summary>
    int ox;

    int j;

    int y;
    int lines;
    /// <summary>
    /// Must run before CreateNumberFont or any rendering, since every sprite is created against
    /// main and its smUI.
    /// </summary>
    public void Init(Main csMain)
    {
        main = csMain;
        smUI = main.smUI;
    }
    /// <summary>
    /// Lays out sNum left to right on the digit slots from screenX, then hides the slots left
    /// unused. A string longer than the slot count keeps its leading characters. Right
    /// justification moves the start by 12 per unused slot and center by 6: with 5 slots, "42"
    /// right-justified starts at screenX + 36. A character other than 0-9 keeps the slot's previous
    /// glyph but still takes a position.
    /// </summary>
    public void DisplayNumber(string sNum, float screenX, float screenY)
    {
        // Captured before the loop so a hidden font stays hidden: each placed digit is followed by
        // Hide, which hides every slot again.
        bool bHidden = hidden;

        if (sNum == currentNum)
            return;

        currentNum = sNum;

        if (sNum.Length > numDigits)
        {
            sNum = sNum.Substring(0, numDigits);
        }

        i = 0;
        w = screenX;
        if (textJustify == TextJustify.right)
        {
            w += ((numDigits - sNum.Length) * 12);
        }
        if (textJustify == TextJustify.center)
        {
            w += ((numDigits - sNum.Length) * 6);
        }
        for (di = 0; di < sNum.Length; di++)
        {
            c = sNum[di];
            switch (c)
            {
                case '0':
                    // Each digit selects its own atlas region; a character outside 0-9 matches no
                    // case.
                    soNums[i].ChangeUVMap(14, 16, 241, 130); break;
                case '1':
                    soNums[i].ChangeUVMap(6, 16, 130, 130); break;
                case '2':
                    soNums[i].ChangeUVMap(12, 16, 137, 130); break;
                case '3':
                    soNums[i].ChangeUVMap(12, 16, 150, 130); break;
                case '4':
                    soNums[i].ChangeUVMap(12, 16, 163, 130); break;
                case '5':
                    soNums[i].ChangeUVMap(12, 16, 176, 130); break;
                case '6':
                    soNums[i].ChangeUVMap(12, 16, 189, 130); break;
                case '7':
                    soNums[i].ChangeUVMap(12, 16, 202, 130); break;
                case '8':
                    soNums[i].ChangeUVMap(12, 16, 215, 130); break;
                case '9':
                    soNums[i].ChangeUVMap(12, 16, 228, 130); break;
            }

            soNums[i].MoveXYScreen(w, screenY, true);
            // The pen moves on by this slot's sprite width, so the next digit sits right after it.
            w += soNums[i].sprMain.width;
            i++;
            if (bHidden)
                Hide();
        }

        // Hiding the remaining slots keeps a shorter number from leaving earlier digits on screen.
        while (i < soNums.Length)
        {
            soNums[i].Hide();
            i++;
        }
    }

    /// <summary>
    /// Hides every digit slot and letter sprite without destroying them; Show reverses this.
    /// </summary>
    public void Hide()
    {
        hidden = true;

        if (soNums != null)
        {
            for (int i = 0; i < soNums.Length; i++)
            {
                soNums[i].Hide();
            }
        }
        if (letters != null)
        {
            for (si = 0; si < letters.Count; si++)
            {
                so = ((SpriteObject)letters[si]);
                so.Hide();
            }
        }
    }
    public void Show()
    {
        hidden = false;

        // Digit slots come back only once a number has been displayed.
        if (soNums != null && currentNum != null)
        {
            for (int i = 0; i < soNums.Length; i++)
            {
                soNums[i].Show();
            }
            // Slots past the current number's length went unused in DisplayNumber, so they are
            // hidden again.
            for (int i = currentNum.Length; i < soNums.Length; i++)
            {
                soNums[i].Hide();
            }
        }
        if (letters != null)
        {
            for (si = 0; si < letters.Count; si++)
            {
                so = ((SpriteObject)letters[si]);
                so.Show();
            }
        }
    }

    /// <summary>
    /// Builds the fixed pool of digit sprites, named by slot and all starting hidden; numDigits
    /// also caps how many characters DisplayNumber draws.
    /// </summary>
    public void CreateNumberFont(int digits)
    {
        numDigits = digits;
        soNums = new SpriteObject[digits];

        for (int i = 0; i < soNums.Length; i++)
        {
            soNums[i] = new SpriteObject();
            soNums[i].Init(main, smUI);
            soNums[i].CreateSprite("bfNumPos" + i, 12, 16, 241, 130, 0, 0, 5);
            soNums[i].Hide();
        }
    }
    /// <summary>
    /// Destroys the sprites and sets destroyed, which a running DisplayStringCR checks to stop,
    /// calling Destroy once more as it exits.
    /// </summary>
    public void Destroy()
    {
        if (soNums != null)
        {
            for (int i = 0; i < soNums.Length; i++)
            {
                soNums[i].DestroySprite();
            }
            soNums = null;
        }

        if (letters != null)
        {
            for (si = 0; si < letters.Count; si++)
            {
                so = ((SpriteObject)letters[si]);
                so.DestroySprite();
            }
        }
        destroyed = true;

    }
    /// <summary>
    /// Must run before DisplayString or ClearLetters, since it creates the letters list.
    /// </summary>
    public void CreateAlphaFont(int texX, int texY, int cellWidth, int cellHeight)
    {
        this.texX = texX;
        this.texY = texY;
        this.cellWidth = cellWidth;
        this.cellHeight = cellHeight;
        charSpace = 9;
        letters = new ArrayList();
    }
    public void SetBounds(int width, int height)
    {
        boundWidth = width;
        boundHeight = height;
    }

    /// <summary>
    /// Unlike Hide, this destroys the string's sprites and empties letters so the next string
    /// starts fresh.
    /// </summary>
    public void ClearLetters()
    {
        for (si = 0; si < letters.Count; si++)
        {
            so = ((SpriteObject)letters[si]);
            so.DestroySprite();

        }
        letters.Clear();
    }

    /// <summary>
    /// Hides the slots but leaves currentNum unchanged, so a later DisplayNumber with the same
    /// value returns early and they stay hidden.
    /// </summary>
    public void ClearNumbers()
    {
        for(si = 0; si < soNums.Length; si++)
        {
            so = soNums[si];
            so.Hide();
        }
    }
    /// <summary>
    /// Shows every slot, including ones DisplayNumber left unused.
    /// </summary>
    public void ShowNumbers()
    {
        for(si = 0; si < soNums.Length; si++)
        {
            so = soNums[si];
            so.Show();
        }
    }
    /// <summary>
    /// Sets bStop first so a coroutine already drawing stops, optionally destroys the old letters,
    /// then runs DisplayStringCR through main. With clear false and no render in progress, the old
    /// letters stay beside the new ones.
    /// </summary>
    public void DisplayString(string str, int screenX, int screenY, Color clr, bool clear)
    {
        bStop = true;

        text = str;
        if (clear)
        {
            ClearLetters();
        }

        main.StartCoroutine(DisplayStringCR(str, screenX, screenY, clr));
    }

    string sLine;
    
    int screenX;

    /// <summary>
    /// Collects the next line into sLine, starting at cursor i with the pen at sx, and returns true
    /// only at the end of str; a newline is consumed and ends the line. Each non-space character
    /// measures ahead to the next space to test whether its word still fits. With screenX 0,
    /// boundWidth 40 and "ab cd", 'c' puts sx at 36 and its word ends at 54, so the line becomes
    /// "ab" and i stays on 'c'.
    /// </summary>
    bool CalculateLine(string str)
    {
        sLine = string.Empty;
         

        while (i < str.Length)
        {

            if (str[i] == ',')
                charSpace = 5;
            else
                charSpace = 9;

            // The advance comes before the newline test, so a newline also moves the pen; callers
            // reset sx after each line.
            sx += charSpace;

            if (str[i] == '\n')
            {
                i++;
                return false;
            }

            sLine = sLine + str[i];


            if (str[i] == ' ')
            {
                i++;

            }
            else
            {
                j = i;
                sxTemp = sx;
                // sx2 ends at the pen position of the last non-space character taken, which
                // DisplayStringCR uses as the line width for centering.
                sx2 = sx;
                while (j < str.Length)
                {
                    if (str[j] == ' ')
                    {
                        break;
                    }
                    if (str[j] == ',')
                        charSpace = 5;
                    else
                        charSpace = 9;

                    sxTemp += charSpace;

                    j++;

                }
                // A zero bound turns wrapping off. When the word overflows after an earlier word
                // on the line, the last two characters collected are dropped from the line and i
                // is not advanced, so the next line starts at the same character. A word alone on
                // its line is kept whole.
                if (boundWidth > 0 && sxTemp - screenX > boundWidth && sLine.Contains(' '))
                {
                    if (sLine.Length >= 2)
                    {
                        sLine = sLine.Remove(sLine.Length - 2, 2);
                        // Pulls sx2 back by the two removed characters so centering measures the
                        // shortened line.
                        sx2 -= charSpace * 2;
                    }
                    return false;
                }
                i++;
            }


        }

        return true;

    }

    /// <summary>
    /// Draws str on one line in a single pass into the caller's list, with no wrapping,
    /// justification, lowercasing or pauses, and without touching letters. Each character moves the
    /// pen by the current charSpace, and a space only moves it.
    /// </summary>
    public void RenderStringSprites(string str, int screenX, int screenY, Color clr, ArrayList renderLetters)
    {
        sx = screenX;
        sy = screenY;
        j = 0;
 
        ox = 0;
        for (y = 0; y < str.Length; y++)
        {
            

            

            sx += charSpace;

            if (str[y] == ' ')
            {
                continue;
            }

            CharOffset(str[y]);

            
            so = new SpriteObject();
            so.Init(main, smUI);
            so.CreateSprite("bfAlpha_" + str[y], cellWidth, cellHeight, texX + bfo.x, texY + bfo.y, sx - charSpace + ox, sy, 10);
            smUI.SortDrawingOrder();
            so.sprMain.SetColor(clr);
            renderLetters.Add(so);
        }
    }

    public IEnumerator DisplayStringCR(string str, int screenX, int screenY, Color clr)
    {
        this.screenX = screenX;
        // A render already running is told to stop; every 0.02 s this clears letters until that
        // render drops its rendering flag.
        while (rendering)
        {
            bStop = true;
            yield return new WaitForSeconds(0.02f);
            ClearLetters();
        }

        rendering = true;
        bStop = false;
        sx = screenX;
        sy = screenY;

        j = 0;

        sxTemp = 0;
        lines = 0;

        ox = 0;

        i = 0;
        
        str = str.Trim();
        // Lowercased because CharOffset has cells only for lowercase letters.
        str = str.ToLower();

        bool bEOF = false;

        // This pass only counts lines, then the cursor and pen state are reset for drawing. With
        // boundHeight 100, cellHeight 16 and 3 lines, the text starts 26 lower; text taller than
        // the bound shifts up.
        if (VCenter)
        {
            while (!bEOF)
            {
                bEOF = CalculateLine(str);
                sx = screenX;
                lines++;
                if (bStop || destroyed)
                {
                
                    break;
                }

                
            }
            sy += (boundHeight - (lines * cellHeight)) / 2;

            bEOF = false;
            sx = screenX;

            j = 0;

            sxTemp = 0;
            lines = 0;

            ox = 0;

            i = 0;
        }

        while (!bEOF)
        {
            bEOF = CalculateLine(str);

            if (textJustify == TextJustify.center)
            {
                // Centers the measured line in boundWidth: screenX 10, sx2 100 and boundWidth 200
                // give ox = (200 - 90) / 2 = 55.
                ox = (boundWidth - (sx2 - screenX)) / 2;
            }
            else
                ox = 0;

            sx = screenX;

            if (textJustify == TextJustify.left || textJustify == TextJustify.center)
            {
                for (y = 0; y < sLine.Length; y++)
                {

                    

                    // The pen moves by the previous character's spacing before charSpace is set
                    // for this one, and the sprite's left edge is sx - charSpace + ox.
                    sx += charSpace;

                   

                    if (sLine[y] == ',')
                        charSpace = 5;
                    else
                        charSpace = 9;

                    if (sLine[y] == ' ')
                    {
                        
                        continue;
                    }

                    CharOffset(sLine[y]);

                    // Checked before each sprite, so a new request or Destroy stops drawing at the
                    // next letter.
                    if (bStop || destroyed)
                    {
                        
                        break;

                    }

                    so = new SpriteObject();
                    so.Init(main, smUI);
                    so.CreateSprite("bfAlpha_" + sLine[y], cellWidth, cellHeight, texX + bfo.x, texY + bfo.y, sx - charSpace + ox, sy, 10);
                    smUI.SortDrawingOrder();
                    so.sprMain.SetColor(clr);
                    letters.Add(so);

                    // This pause gives the typing effect and is where another DisplayString or
                    // Destroy can take effect.
                    if (typeSpeed > 0)
                        yield return new WaitForSeconds(typeSpeed);
                }
            }

            if (textJustify == TextJustify.right)
            {
                // Right justification walks the line backwards from screenX, so screenX marks the
                // right edge and letters appear from the last one leftwards.
                for (y = sLine.Length - 1; y >= 0; y--)
                {
                  
                    if (sLine[y] == ',')
                        charSpace = 5;
                    else
                        charSpace = 9;

                    sx -= charSpace;

                    if (sLine[y] == ' ')
                    {

                        continue;
                    }
                        
                  

                    CharOffset(sLine[y]);

                    if (bStop || destroyed)
                    {
                       
                       

                        break;

                    }

                    so = new SpriteObject();
                    so.Init(main, smUI);
                    so.CreateSprite("bfAlpha_" + sLine[y], cellWidth, cellHeight, texX + bfo.x, texY + bfo.y, sx - charSpace + ox, sy, 10);
                    smUI.SortDrawingOrder();
                    so.sprMain.SetColor(clr);
                    letters.Add(so);

                    if (typeSpeed > 0)
                        yield return new WaitForSeconds(typeSpeed);
                }
            }


            // Leaves the line loop as well, so an interrupted render draws no further lines.
            if (bStop || destroyed)
            {
               
               
                break;

            }

            sx = screenX;
            sy += cellHeight;
            lines++;

        }
        rendering = false;
        if (destroyed)
            Destroy();
        yield return true;
    }

    /// <summary>
    /// Sets bfo to the atlas offset of c's cell: x is the column index times cellWidth, and y is 0
    /// for letters or cellWidth for digits and punctuation, which sit in the next row. 'c' gives (2
    /// * cellWidth, 0) and '5' gives (5 * cellWidth, cellWidth). Any other character keeps index 0
    /// and y 0, the same cell as 'a'.
    /// </summary>
    void CharOffset(char c)
    {

        bfo.x = 0;
        bfo.y = 0;

        int index = 0;
        switch (c)
        {
            case 'a': index = 0; break;
            case 'b': index = 1; break;
            case 'c': index = 2; break;
            case 'd': index = 3; break;
            case 'e': index = 4; break;
            case 'f': index = 5; break;
            case 'g': index = 6; break;
            case 'h': index = 7; break;
            case 'i': index = 8; break;
            case 'j': index = 9; break;
            case 'k': index = 10; break;
            case 'l': index = 11; break;
            case 'm': index = 12; break;
            case 'n': index = 13; break;
            case 'o': index = 14; break;
            case 'p': index = 15; break;
            case 'q': index = 16; break;
            case 'r': index = 17; break;
            case 's': index = 18; break;
            case 't': index = 19; break;
            case 'u': index = 20; break;
            case 'v': index = 21; break;
            case 'w': index = 22; break;
            case 'x': index = 23; break;
            case 'y': index = 24; break;
            case 'z': index = 25; break;
            case '.': index = 11; bfo.y = cellWidth; break;
            case '\'': index = 16; bfo.y = cellWidth; break;
            case '!': index = 17; bfo.y = cellWidth; break;
            case '?': index = 22; bfo.y = cellWidth; break;
            case ',': index = 27; bfo.y = cellWidth; break;
            case '0': index = 0; bfo.y = cellWidth; break;
            case '1': index = 1; bfo.y = cellWidth; break;
            case '2': index = 2; bfo.y = cellWidth; break;
            case '3': index = 3; bfo.y = cellWidth; break;
            case '4': index = 4; bfo.y = cellWidth; break;
            case '5': index = 5; bfo.y = cellWidth; break;
            case '6': index = 6; bfo.y = cellWidth; break;
            case '7': index = 7; bfo.y = cellWidth; break;
            case '8': index = 8; bfo.y = cellWidth; break;
            case '9': index = 9; bfo.y = cellWidth; break;
            case ':': index = 12; bfo.y = cellWidth; break;
            case '/': index = 21; bfo.y = cellWidth; break;
            case '-': index = 15; bfo.y = cellWidth; break;
            case '+': index = 19; bfo.y = cellWidth; break;
			case '%': index = 26; bfo.y = cellWidth; break;
        }

        bfo.x = index * cellWidth;

    }

}

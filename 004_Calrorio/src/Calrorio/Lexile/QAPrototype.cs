/*
 * Parses one question from its block of CSV lines. Field 4 of the first line gives the type, and
 * the passage and stem come from field 6 onward or from the second line. The four lines before the
 * last give the foils in their last field, and field 2 of the last line gives the answer letter.
 * Splitting is on bare commas with no quote handling, so a leading quote is cut off with
 * Substring(1).
 */
using UnityEngine;

namespace Calrorio.Lexile
{
    /// <summary>
    /// The kinds of question a form holds, as QAPrototype reads them from the CSV.
    /// </summary>
    public enum QAType
    {
        Picture,
        Sent_1,
        Sent_2,
        Native
    }

    public class QAPrototype
    {
        public QAType type;

        public string passageText;

        public string stem;

        public string[] foils;

        public int correct;

        public QAPrototype(string[] rows)
        {
            // Type and First two sentence
            string t = rows[0].Split(',')[4];
            // An unrecognised type string leaves type at its default, Picture.
            switch (t)
            {
                case "Picture":
                    type = QAType.Picture;
                    break;
                case "2-sent":
                    type = QAType.Sent_2;
                    break;
                case "1-sent":
                    type = QAType.Sent_1;
                    break;
                case "Native":
                    type = QAType.Native;
                    break;
            }

            // Picture and 1-sent questions read passage and stem from fields 6 and 7 of the first
            // line; the other types read the stem from field 1 of the second line.
            if (type == QAType.Picture)
            {
                passageText = rows[0].Split(',')[6];
                stem = rows[0].Split(',')[7];
            }
            else
            if (type == QAType.Sent_1)
            {
                passageText = rows[0].Split(',')[6];
                stem = rows[0].Split(',')[7].Substring(1);
            }
            else
            if (type == QAType.Native)
            {
                // Idk why comma separates latter sentences write all to 3rd column;
                for (int i = 6; i < rows[0].Split(',').Length; i++)
                    passageText += rows[0].Split(',')[i] + ",";

                // The pieces are rejoined with commas, since the passage's own commas split it
                // apart. The fields "Tom ran and  then sat" join to "Tom ran, then sat",; dropping
                // the first character and the last two gives Tom ran, then sat.
                passageText = passageText.Substring(1); // Get rid of "

                passageText = passageText.Substring(0, passageText.Length - 2); // Get rid of ", at the end
                stem = rows[1].Split(',')[1].Substring(1);
            }
            else
            {
                passageText = rows[0].Split(',')[6].Substring(1);
                stem = rows[1].Split(',')[1].Substring(1);
            }

            // Foils

            foils = new string[4] { "", "", "", "" };

            int j = 0;
            int k = (rows.Length - 5); // Basically, rows.Length - 1 - 4
            while (j < 4)
            {
                foils[j] = rows[k].Split(',')[rows[k].Split(',').Length - 1].Substring(1);
                j++;
                k++;
            }

            // Correct Foil
            switch (rows[rows.Length - 1].Split(',')[2][0])
            {
                // Letters A to D map to 0 to 3; any other first character leaves correct at 0.
                case 'A':
                    correct = 0;
                    break;
                case 'B':
                    correct = 1;
                    break;
                case 'C':
                    correct = 2;
                    break;
                case 'D':
                    correct = 3;
                    break;
            }

        }
    }
}

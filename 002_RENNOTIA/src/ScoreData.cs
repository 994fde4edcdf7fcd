namespace RENNOTIA
{
    using System.Xml.Serialization;

    /// <summary>
    /// GarbageFreeStringBuilder is a StringBuilder wrapper that manages updating a garbage-free string.
    /// </summary>
    public class GarbageFreeStringBuilder
    {
        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        public int Length
        {
            get { return this.sb.Length; }
            set
            {
                // Truncating or extending through Length also refreshes the cached string.
                sb.Length = value;
                UpdateMyString();
            }
        }

        /// <summary>
        /// Only '0' to '9' are ever indexed, since digits are taken modulo 10.
        /// </summary>
        private static readonly char[] digitLookup =
            new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

        private static readonly uint decimalPlaces = 5;
        private static readonly char padCharacter = '0';

        /// <summary>
        /// The internal string builder.
        /// </summary>
        private System.Text.StringBuilder sb = new System.Text.StringBuilder();

        /// <summary>
        /// A string that is updated whenever the StringBuilder is updated.
        /// </summary>
        private string myString = string.Empty;

        /// <summary>
        /// The (maximum) capacity of the StringBuilder - used to determine when the StringBuilder resizes and we need to grab the StringBuilder's internal string.
        /// </summary>
        private int sbCapacity;

        /// <summary>
        /// Updates myString.
        /// </summary>
        private void UpdateMyString()
        {
            // This runtime's StringBuilder holds no string of its own to share, so the text is
            // copied out on every change.
            myString = sb.ToString();
        }

        /// <summary>
        /// Appends uint to a StringBuilder using the specified padding parameters.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="padAmount">The pad amount.</param>
        public void Append(uint value, int padAmount)
        {
            Append(value, padAmount, padCharacter);
        }

        /// <summary>
        /// Appends uint using the specified pad amount.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="padAmount">The pad amount.</param>
        /// <param name="padCharacter">The pad character.</param>
        public void Append(uint value, int padAmount, char padCharacter)
        {
            byte numDigits = 0;
            uint valueBackup = value;

            // A do-while, so zero still counts as one digit.
            do
            {
                valueBackup /= 10;
                numDigits++;
            }
            while (valueBackup > 0);

            // Reserves max(padAmount, digits) pad characters, then overwrites the digits from the
            // right. For example, 42 with padAmount 5 gives 00042, and 12345 with padAmount 2
            // gives 12345 with no padding.
            sb.Append(padCharacter, System.Math.Max(padAmount, numDigits)); // append the necessary spaces for writing the uint and the padding

            int index = sb.Length;
            for (; numDigits > 0; numDigits--) // get the digits from the uint
            {
                index--; // start from the end of the string, working down to the start
                sb[index] = digitLookup[value % 10];
                value /= 10;
            }
            numDigits++;

            UpdateMyString(); // update myString
        }

        /// <summary>
        /// Appends the int to a StringBuilder using the specified padding parameters.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="padAmount">The pad amount.</param>
        public void Append(int value, int padAmount)
        {
            Append(value, padAmount, padCharacter);
        }

        /// <summary>
        /// Appends the int to a StringBuilder using the specified padding parameters.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="padAmount">The pad amount.</param>
        /// <param name="padCharacter">The pad character.</param>
        public void Append(int value, int padAmount, char padCharacter)
        {
            // The sign goes in before the padding, so -42 with padAmount 5 gives -00042.
            if (value < 0)
            {
                sb.Append("-"); // only draw "-" for now, game should avoid negative values anyway
                Append(value * -1, padAmount, padCharacter); // absolute value only
                return;
            }

            Append((uint)value, padAmount, padCharacter); // the given value was only an int because it's meant to be able to store -1 to indicate some status - when the int is positive, get rid of that restriction by casting to uint
        }

        /// <summary>
        /// Appends the string.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Append(string value)
        {
            sb.Append(value); // append text in default manner
            UpdateMyString(); // update myString
        }

        /// <summary>
        /// Prepends the string.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Prepend(string value)
        {
            sb.Insert(0, value); // insert new text at default position (start)
            UpdateMyString(); // update myString
        }

        /// <summary>
        /// Clears the StringBuilder and inserts the specified string.
        /// </summary>
        /// <param name="value">The value.</param>
        public void Set(string value)
        {
            // Clears the text first, so once Append runs myString holds only the new text.
            sb.Length = 0; // set builder to empty - this doesn't create garbage, it removes existing text from the StringBuilder
            Append(value);
        }

        /// <summary>
        /// Converts the value of this instance to a <see cref="T:System.String"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public new string ToString()
        {
            // 'new' hides object.ToString rather than overriding it, so a call through an object
            // reference never reaches this method.
            return myString; // return the (saved) garbage free string
        }
    }

    /// <summary>
    /// ScoreData is a container of ordered scores.
    /// </summary>
    public class ScoreData
    {
        /// <summary>
        /// The scores within the data.
        /// </summary>
        public Score[] scores = new Score[20];

        /// <summary>
        /// Adds the specified score to the high scores.
        /// </summary>
        /// <param name="score">The score.</param>
        public void Add(Score score)
        {
            // Keeps scores in descending order. The new score goes above the first strictly lower
            // entry, so it lands below existing equal scores. Entries below it shift down one and
            // the last drops off. If no entry is lower, the score is not added. For example,
            // adding 500 to 900, 500, 500, 100 puts it at index 3.
            for (int i = 0; i < scores.Length; i++)
            {
                if (scores[i].score < score.score)
                {
                    // shift ahead
                    for (int n = scores.Length - 1; n > i; n--)
                    {
                        scores[n] = scores[n - 1];
                    }

                    scores[i] = score;
                    break;
                }
            }
        }
    }
}

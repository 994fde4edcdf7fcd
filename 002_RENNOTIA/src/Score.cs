using System;

using System.Xml.Serialization;

namespace RENNOTIA
{
	/// <summary>
	/// Represents a score in the high scores list.
	/// </summary>
	public struct Score
	{
		/// <summary> players name</summary>
		public string name;

		/// <summary> date of the score</summary>
		public System.DateTime date;

		/// <summary> value of score</summary>
		public int score;

		/// <summary>
		/// Construct a new score.
		/// </summary>
		public Score(string name, int score, DateTime date)
		{
			this.name = name;
			this.score = score;
			this.date = date;
		}
	}
}

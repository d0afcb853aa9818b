using UnityEngine;

namespace LanteTra.UI.Font
{
	/// <summary>
	/// Представляет собой структура лигатуры
	/// </summary>
	public struct Ligature
	{
		/// <summary>
		/// Начальный символ
		/// </summary>
		public readonly char first;

		/// <summary>
		/// Средний символ лигатуры. Может отсутсвовать.
		/// </summary>
		public readonly char second;
		
		/// <summary>
		/// Последний символ лигатуры. Может отсутсвовать
		/// </summary>
		public readonly char third;

		/// <summary>
		/// Символ представления ленты из токенов
		/// </summary>
		public readonly char result;

		/// <summary>
		/// Codes are cast to char, so values above 0xFFFF wrap, and a zero second or third means
		/// the slot is unused.
		/// </summary>
		public Ligature(int result, int first, int second = 0, int third = 0)
		{
			this.result = (char)result;
			this.first = (char)first;
			this.second = (char)second;
			this.third = (char)third;
		}
	}
}

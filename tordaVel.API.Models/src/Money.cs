/*
 * Stores an amount of money as an integer count of minor units plus an ISO currency code, with AUD
 * as the default. A static map, built once from the platform's cultures, links each currency code
 * to a culture and a region. The code setter checks and normalises codes against this map, and the
 * decimal and display values read their digits and format from it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace tordaVel.API.Models
{
	public class Money : Model
	{
		public const string AustralianDollar = "AUD";
		/// <summary>
		/// Keyed by ISO currency symbol. The first non-neutral culture found for a symbol wins, and
		/// later cultures with the same currency are ignored.
		/// </summary>
		static Dictionary<string, (CultureInfo, RegionInfo)> currencyMap;
		string currencyCode;

		static Money()
		{
			currencyMap = new Dictionary<string, (CultureInfo, RegionInfo)>();
			foreach (var culture in CultureInfo.GetCultures(CultureTypes.AllCultures).Where(culture => !culture.IsNeutralCulture))
			{
				try
				{
					// These two LCIDs are skipped, and the empty catch drops any culture whose
					// RegionInfo construction throws.
					if (culture.LCID != 127 && culture.LCID != 4096)
					{
						var regionInfo = new RegionInfo(culture.LCID);
						var currencySymbol = regionInfo.ISOCurrencySymbol;
						if (!currencyMap.TryGetValue(currencySymbol, out _))
						{
							currencyMap[currencySymbol] = (culture, regionInfo);
						}
					}
				}
				catch
				{ }
			}
		}

		public Money()
		{
			this.CurrencyCode = Money.AustralianDollar;
		}

		public Money(int minorUnitsAmount)
		{
			this.MinorUnitsAmount = minorUnitsAmount;
			this.CurrencyCode = Money.AustralianDollar;
		}

		public Money(int minorUnitsAmount, string currencyCode)
		{
			MinorUnitsAmount = minorUnitsAmount;
			this.CurrencyCode = currencyCode;
		}

		[Newtonsoft.Json.JsonProperty("minorUnitsAmount")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public int MinorUnitsAmount { get; set; }

		[Newtonsoft.Json.JsonProperty("currencyCode")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string CurrencyCode
		{
			get => this.currencyCode;
			set
			{
				// Blank input falls back to AUD. Anything else goes through GetInfoForCurrency, so
				// " aud" is stored as "AUD". An unknown code throws ArgumentOutOfRangeException
				// before assignment, so the previous code stays.
				if (string.IsNullOrWhiteSpace(value))
					value = Money.AustralianDollar;
				currencyCode = Money.GetInfoForCurrency(value).Item2.ISOCurrencySymbol;
			}
		}

		[Newtonsoft.Json.JsonProperty("decimalAmount")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public decimal DecimalAmount
		{
			get
			{
				// Integer power by repeated multiplication. For power 2, Range(2, 1) yields one
				// element and 10 * 10 = 100, so 1234 minor units of a two-digit currency give
				// 12.34.
				Func<int, int, int> pow = (int bse, int power) =>
				{
					if (power == 0)
						return 1;
					else if (power == 1)
						return bse;
					return Enumerable.Range(2, power - 1).Aggregate(bse, (int result, int element) => result * bse);
				}; //"ten to the power of MinorUnitsExponent"
				var denom = pow(10, Money.MinorUnitSize(this.CurrencyCode));
				return (decimal)this.MinorUnitsAmount / denom;
			}
		}

		/// <summary>
		/// Formatted with the number format of the culture mapped to the code, so the symbol and
		/// layout follow that culture.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("displayValue")]
		[VisibleTo(AppType.PublicWebsite | AppType.Admin)]
		public string DisplayValue => this.DecimalAmount.ToString("C", Money.currencyMap[this.CurrencyCode.ToUpper()].Item1.NumberFormat);

		static (CultureInfo, RegionInfo) GetInfoForCurrency(string currencyCode)
		{
			if (string.IsNullOrWhiteSpace(currencyCode)) throw new ArgumentNullException(nameof(currencyCode));
			try
			{
				return Money.currencyMap[currencyCode.Trim().ToUpper()];
			}
			catch (KeyNotFoundException ex)
			{
				throw new ArgumentOutOfRangeException($"The value '{currencyCode}' is not a supported currency code.", ex);
			}
		}

		public static int MinorUnitSize(string currencyCode)
		{
			return Money.GetInfoForCurrency(currencyCode).Item1.NumberFormat.CurrencyDecimalDigits;
		}

		/// <summary>
		/// Each read builds a new AUD zero instance, so changing one does not affect another.
		/// </summary>
		public static Money Zero => new Money();
	}
}

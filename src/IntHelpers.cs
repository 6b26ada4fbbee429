/*
 * Converts an int into English words, with or without spaces. ToWritten handles zero and the sign.
 * FriendlyInteger then recurses, splitting off groups of three digits and adding a Thousand,
 * Million or Billion suffix to each non-empty group.
 */
using UnityEngine;
using System;

public static class IntHelpers
{
    static string[] ones = new string[]
    {
        "",
        "One",
        "Two",
        "Three",
        "Four",
        "Five",
        "Six",
        "Seven",
        "Eight",
        "Nine"
    };

    static string[] teens = new string[]
    {
        "Ten",
        "Eleven",
        "Twelve",
        "Thirteen",
        "Fourteen",
        "Fifteen",
        "Sixteen",
        "Seventeen",
        "Eighteen",
        "Nineteen"
    };

    static string[] tens = new string[]
    {
        "Twenty",
        "Thirty",
        "Forty",
        "Fifty",
        "Sixty",
        "Seventy",
        "Eighty",
        "Ninety"
    };

    static string[] thousandsGroups = new string[]
    {
        "",
        " Thousand",
        " Million",
        " Billion"
    };

    /// <summary>
    /// leftDigits is the text built so far. thousands is the group index into thousandsGroups.
    /// </summary>
    static string FriendlyInteger(this int n, string leftDigits, int thousands)
    {
        // A zero group returns only the prefix, so 1000 ends as "One Thousand" with no trailing
        // words or suffix.
        if (n == 0)
            return leftDigits;

        string friendlyInt = leftDigits;

        if (friendlyInt.Length > 0)
            friendlyInt += " ";

        if (n < 10)
            friendlyInt += ones[n];

        else if (n < 20)
            friendlyInt += teens[n - 10];

        else if (n < 100)
            friendlyInt += FriendlyInteger(n % 10, tens[n / 10 - 2], 0);

        else if (n < 1000)
            friendlyInt += FriendlyInteger(n % 100, (ones[n / 100] + " Hundred"), 0);

        else
            return friendlyInt + FriendlyInteger(n % 1000, FriendlyInteger(n / 1000, "", thousands + 1), thousands);

        return friendlyInt + thousandsGroups[thousands];
    }

    public static string ToWritten(this int n, bool _withSpaces = true)
    {
        string friendlyInt;

        if (n == 0)
            friendlyInt = "Zero";
        else if (n < 0)
            friendlyInt = "Negative " + ToWritten(-n);
        else
            friendlyInt = FriendlyInteger(n, "", 0);

        // Spaces are removed only after the full phrase is built, so 21 becomes "TwentyOne".
        if (_withSpaces == false)
            friendlyInt = friendlyInt.Replace(" ", "");
        
        return friendlyInt;
    }
}

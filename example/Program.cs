using System;
using Raltefen;

namespace Example
{
    /// <summary>
    /// Beispielprogramm: liest je Zeile einen Ausdruck von der Standardeingabe und gibt sein
    /// Ergebnis oder die Fehlermeldung auf einer eigenen Zeile aus.
    /// Argumente: "rad" für Radiants, "x=ZAHL" für den Wert von x.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Einstiegspunkt des Beispielprogramms.
        /// </summary>
        /// <param name="args">Die Argumente der Kommandozeile.</param>
        static void Main(string[] args)
        {
            ExpressionParser parser = new ExpressionParser();
            foreach (string arg in args)
            {
                if (arg == "rad")
                    parser.Mode = TrigonometricMode.Radiants;
                else if (arg.StartsWith("x="))
                    parser.XValue = double.Parse(arg.Substring(2));
            }

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                parser.Expression = line;
                Console.WriteLine(parser.GetResultAsString());
            }
        }
    }
}

// Stand-in for the game's modified copy of B83.ExpressionParser: parses a formula text into a tree
// and evaluates it against named parameters kept in one static table (Expression.m_Parameters).
// Supports numbers, parameters (names may hold any letters and may start with digits, as in
// "1번슬롯HP"), + - * / % ^, unary - + !, comparisons < <= > >= == != (also =, <>) giving 1 or 0,
// && and || (non-zero is true), parentheses, the constants pi and e, and the functions
// abs min max floor ceil round sqrt pow sin cos tan log exp sign clamp.
// Precedence, low to high: || , && , comparisons , + - , * / % , unary , ^ (right-assoc).
// A name that is not in m_Parameters (nor a constant) reads as 0 when the expression is evaluated.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace B83.ExpressionParser
{
	public class ParseException : Exception
	{
		public ParseException(string message) : base(message) { }
	}

	public class Parameter
	{
		public string Name { get; private set; }

		public double Value { get; set; }

		public Parameter(string name)
		{
			Name = name;
		}
	}

	public class Expression
	{
		/// <summary>Parameters shared by every expression, looked up by name at evaluation.</summary>
		public static Dictionary<string, Parameter> m_Parameters = new Dictionary<string, Parameter>();

		readonly Func<double> m_Eval;

		internal Expression(Func<double> eval)
		{
			m_Eval = eval;
		}

		/// <summary>The formula's value with the parameters' current values.</summary>
		public double Value { get { return m_Eval(); } }
	}

	public class ExpressionParser
	{
		string m_Text;
		int m_Pos;

		public Expression EvaluateExpression(string text)
		{
			m_Text = text ?? "";
			m_Pos = 0;
			Func<double> root = ParseOr();
			SkipSpace();
			if (m_Pos < m_Text.Length)
				throw Error("unexpected '" + m_Text[m_Pos] + "'");
			return new Expression(root);
		}

		ParseException Error(string what)
		{
			return new ParseException("Expression \"" + m_Text + "\": " + what + " at " + m_Pos);
		}

		void SkipSpace()
		{
			while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos]))
				m_Pos++;
		}

		// Takes op if the text continues with it.
		bool Take(string op)
		{
			SkipSpace();
			if (string.CompareOrdinal(m_Text, m_Pos, op, 0, op.Length) != 0)
				return false;
			m_Pos += op.Length;
			return true;
		}

		static double Bool(bool b) { return b ? 1.0 : 0.0; }

		Func<double> ParseOr()
		{
			Func<double> left = ParseAnd();
			while (Take("||"))
			{
				Func<double> a = left, b = ParseAnd();
				left = () => Bool(a() != 0 || b() != 0);
			}
			return left;
		}

		Func<double> ParseAnd()
		{
			Func<double> left = ParseCompare();
			while (Take("&&"))
			{
				Func<double> a = left, b = ParseCompare();
				left = () => Bool(a() != 0 && b() != 0);
			}
			return left;
		}

		Func<double> ParseCompare()
		{
			Func<double> left = ParseAdd();
			while (true)
			{
				Func<double> a = left;
				if (Take("<="))		{ var b = ParseAdd(); left = () => Bool(a() <= b()); }
				else if (Take(">="))	{ var b = ParseAdd(); left = () => Bool(a() >= b()); }
				else if (Take("<>") || Take("!="))	{ var b = ParseAdd(); left = () => Bool(a() != b()); }
				else if (Take("==") || Take("="))	{ var b = ParseAdd(); left = () => Bool(a() == b()); }
				else if (Take("<"))	{ var b = ParseAdd(); left = () => Bool(a() < b()); }
				else if (Take(">"))	{ var b = ParseAdd(); left = () => Bool(a() > b()); }
				else return left;
			}
		}

		Func<double> ParseAdd()
		{
			Func<double> left = ParseMul();
			while (true)
			{
				Func<double> a = left;
				if (Take("+"))		{ var b = ParseMul(); left = () => a() + b(); }
				else if (Take("-"))	{ var b = ParseMul(); left = () => a() - b(); }
				else return left;
			}
		}

		Func<double> ParseMul()
		{
			Func<double> left = ParseUnary();
			while (true)
			{
				Func<double> a = left;
				if (Take("*"))		{ var b = ParseUnary(); left = () => a() * b(); }
				else if (Take("/"))	{ var b = ParseUnary(); left = () => a() / b(); }
				else if (Take("%"))	{ var b = ParseUnary(); left = () => a() % b(); }
				else return left;
			}
		}

		Func<double> ParseUnary()
		{
			if (Take("-"))
			{
				var a = ParseUnary();
				return () => -a();
			}
			if (Take("+"))
				return ParseUnary();
			SkipSpace();
			if (m_Pos < m_Text.Length && m_Text[m_Pos] == '!'
				&& (m_Pos + 1 >= m_Text.Length || m_Text[m_Pos + 1] != '='))
			{
				m_Pos++;
				var a = ParseUnary();
				return () => Bool(a() == 0);
			}
			return ParsePower();
		}

		Func<double> ParsePower()
		{
			Func<double> a = ParsePrimary();
			if (Take("^"))
			{
				// Right-associative, and the exponent may carry its own sign: 2^-1, 2^3^2.
				Func<double> b = ParseUnary();
				return () => Math.Pow(a(), b());
			}
			return a;
		}

		static bool IsNameChar(char c)
		{
			return char.IsLetterOrDigit(c) || c == '_';
		}

		Func<double> ParsePrimary()
		{
			SkipSpace();
			if (m_Pos >= m_Text.Length)
				throw Error("unexpected end");
			if (Take("("))
			{
				Func<double> inner = ParseOr();
				if (!Take(")"))
					throw Error("')' expected");
				return inner;
			}

			int start = m_Pos;
			int numEnd = ScanNumber(start);
			if (numEnd > start && (numEnd >= m_Text.Length || !IsNameChar(m_Text[numEnd])))
			{
				m_Pos = numEnd;
				double v = double.Parse(m_Text.Substring(start, numEnd - start), NumberStyles.Float, CultureInfo.InvariantCulture);
				return () => v;
			}

			int end = start;
			while (end < m_Text.Length && IsNameChar(m_Text[end]))
				end++;
			if (end == start)
				throw Error("unexpected '" + m_Text[start] + "'");
			string name = m_Text.Substring(start, end - start);
			m_Pos = end;

			if (Take("("))
				return ParseCall(name);
			return () => ReadName(name);
		}

		// End of a number literal (digits, optional fraction, optional exponent) at i, or i if none.
		int ScanNumber(int i)
		{
			int p = i;
			while (p < m_Text.Length && char.IsAsciiDigit(m_Text[p]))
				p++;
			if (p < m_Text.Length && m_Text[p] == '.')
			{
				p++;
				while (p < m_Text.Length && char.IsAsciiDigit(m_Text[p]))
					p++;
			}
			if (p == i || (p == i + 1 && m_Text[i] == '.'))
				return i;
			if (p < m_Text.Length && (m_Text[p] == 'e' || m_Text[p] == 'E'))
			{
				int q = p + 1;
				if (q < m_Text.Length && (m_Text[q] == '+' || m_Text[q] == '-'))
					q++;
				int digits = q;
				while (q < m_Text.Length && char.IsAsciiDigit(m_Text[q]))
					q++;
				if (q > digits)
					p = q;
			}
			return p;
		}

		static double ReadName(string name)
		{
			Parameter p;
			if (Expression.m_Parameters.TryGetValue(name, out p))
				return p.Value;
			switch (name.ToLowerInvariant())
			{
				case "pi": return Math.PI;
				case "e": return Math.E;
			}
			return 0.0;
		}

		Func<double> ParseCall(string name)
		{
			var args = new List<Func<double>>();
			if (!Take(")"))
			{
				do
					args.Add(ParseOr());
				while (Take(","));
				if (!Take(")"))
					throw Error("')' expected after the arguments of " + name);
			}
			Func<double>[] a = args.ToArray();

			switch (name.ToLowerInvariant())
			{
				case "abs": Need(name, a, 1); return () => Math.Abs(a[0]());
				case "floor": Need(name, a, 1); return () => Math.Floor(a[0]());
				case "ceil": Need(name, a, 1); return () => Math.Ceiling(a[0]());
				case "round": Need(name, a, 1); return () => Math.Round(a[0](), MidpointRounding.AwayFromZero);
				case "sqrt": Need(name, a, 1); return () => Math.Sqrt(a[0]());
				case "sin": Need(name, a, 1); return () => Math.Sin(a[0]());
				case "cos": Need(name, a, 1); return () => Math.Cos(a[0]());
				case "tan": Need(name, a, 1); return () => Math.Tan(a[0]());
				case "exp": Need(name, a, 1); return () => Math.Exp(a[0]());
				case "sign": Need(name, a, 1); return () => Math.Sign(a[0]());
				case "pow": Need(name, a, 2); return () => Math.Pow(a[0](), a[1]());
				case "clamp": Need(name, a, 3); return () => Math.Min(Math.Max(a[0](), a[1]()), a[2]());
				case "log":
					// log(x) is the natural logarithm; log(x, b) the logarithm to base b.
					if (a.Length == 1)
						return () => Math.Log(a[0]());
					Need(name, a, 2);
					return () => Math.Log(a[0](), a[1]());
				case "min":
				case "max":
					if (a.Length < 1)
						throw Error(name + " needs at least one argument");
					bool isMin = name.ToLowerInvariant() == "min";
					return () =>
					{
						double r = a[0]();
						for (int i = 1; i < a.Length; i++)
							r = isMin ? Math.Min(r, a[i]()) : Math.Max(r, a[i]());
						return r;
					};
			}
			throw Error("unknown function " + name);
		}

		void Need(string name, Func<double>[] args, int count)
		{
			if (args.Length != count)
				throw Error(name + " takes " + count + " argument(s)");
		}
	}
}

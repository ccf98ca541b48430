// Stand-in for B83.LogicExpressionParser, written from its one caller (LibraryPromoCheck): parses
// a condition (and/or/not as words or &&, ||, !; comparisons; + - * /; numbers, true/false,
// parentheses, variables) and evaluates it with the variables the caller sets.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace B83.LogicExpressionParser
{
    public class ExpressionVariable
    {
        public double Value { get; private set; }
        public void Set(bool value) => Value = value ? 1 : 0;
        public void Set(double value) => Value = value;
    }

    public class ExpressionContext
    {
        readonly Dictionary<string, ExpressionVariable> variables = new Dictionary<string, ExpressionVariable>();
        /// <summary>The variable of that name (created unset, 0/false, on first use).</summary>
        public ExpressionVariable this[string name] => variables.TryGetValue(name, out var v) ? v : variables[name] = new ExpressionVariable();
    }

    public class LogicExpression
    {
        readonly Func<double> eval;
        internal LogicExpression(Func<double> eval, ExpressionContext context) { this.eval = eval; Context = context; }
        public ExpressionContext Context { get; }
        public ExpressionVariable this[string name] => Context[name];
        public bool GetResult() => eval() != 0;
    }

    public class ParseException : Exception { public ParseException(string message) : base(message) { } }

    public class Parser
    {
        List<string> tokens;
        int pos;
        ExpressionContext context;

        public LogicExpression Parse(string expression) => Parse(expression, new ExpressionContext());
        public LogicExpression Parse(string expression, ExpressionContext context)
        {
            this.context = context;
            tokens = Tokenize(expression ?? "");
            pos = 0;
            var e = Or();
            if (pos < tokens.Count) throw new ParseException("Unexpected '" + tokens[pos] + "'");
            return new LogicExpression(e, context);
        }

        static List<string> Tokenize(string s)
        {
            var list = new List<string>();
            for (int i = 0; i < s.Length;)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (char.IsLetterOrDigit(c) || c == '_' || c == '.')
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '.')) i++;
                else if (i + 1 < s.Length && Array.IndexOf(new[] { "&&", "||", "==", "!=", "<=", ">=" }, s.Substring(i, 2)) >= 0) i += 2;
                else i++;
                list.Add(s.Substring(start, i - start));
            }
            return list;
        }

        string Peek => pos < tokens.Count ? tokens[pos] : null;
        bool Accept(params string[] options)
        {
            if (Peek == null || Array.FindIndex(options, o => string.Equals(o, Peek, StringComparison.OrdinalIgnoreCase)) < 0) return false;
            pos++;
            return true;
        }

        Func<double> Or()
        {
            var l = And();
            while (Accept("or", "||", "|")) { var a = l; var b = And(); l = () => a() != 0 || b() != 0 ? 1 : 0; }
            return l;
        }
        Func<double> And()
        {
            var l = Not();
            while (Accept("and", "&&", "&")) { var a = l; var b = Not(); l = () => a() != 0 && b() != 0 ? 1 : 0; }
            return l;
        }
        Func<double> Not()
        {
            if (Accept("not", "!")) { var a = Not(); return () => a() == 0 ? 1 : 0; }
            return Compare();
        }
        Func<double> Compare()
        {
            var a = Sum();
            string op = Peek;
            if (!Accept("==", "=", "!=", "<", ">", "<=", ">=")) return a;
            var b = Sum();
            switch (op)
            {
                case "==": case "=": return () => a() == b() ? 1 : 0;
                case "!=": return () => a() != b() ? 1 : 0;
                case "<": return () => a() < b() ? 1 : 0;
                case ">": return () => a() > b() ? 1 : 0;
                case "<=": return () => a() <= b() ? 1 : 0;
                default: return () => a() >= b() ? 1 : 0;
            }
        }
        Func<double> Sum()
        {
            var l = Product();
            while (Peek == "+" || Peek == "-")
            {
                bool plus = tokens[pos++] == "+";
                var a = l; var b = Product();
                l = plus ? () => a() + b() : () => a() - b();
            }
            return l;
        }
        Func<double> Product()
        {
            var l = Unary();
            while (Peek == "*" || Peek == "/")
            {
                bool mul = tokens[pos++] == "*";
                var a = l; var b = Unary();
                l = mul ? () => a() * b() : () => a() / b();
            }
            return l;
        }
        Func<double> Unary()
        {
            if (Accept("-")) { var a = Unary(); return () => -a(); }
            var t = Peek ?? throw new ParseException("Unexpected end of expression");
            pos++;
            if (t == "(") { var e = Or(); if (!Accept(")")) throw new ParseException("Missing ')'"); return e; }
            if (t.Equals("true", StringComparison.OrdinalIgnoreCase)) return () => 1;
            if (t.Equals("false", StringComparison.OrdinalIgnoreCase)) return () => 0;
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out var n)) return () => n;
            if (char.IsLetter(t[0]) || t[0] == '_') { var v = context[t]; return () => v.Value; }
            throw new ParseException("Unexpected '" + t + "'");
        }
    }
}

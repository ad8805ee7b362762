// Stand-in written for this project: plays the part of the ink runtime's Story for the game's dialogue. It reads plain ink lines, not compiled ink JSON. It is not ink.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Ink.Runtime {
    public class Choice {
        public string text;
        public int index;
    }

    // Reads: text lines (one per Continue), "* choice" sets with deeper-indented branches,
    // "- gather" lines, "-> END"/"-> DONE" ends, blank lines and "//" comments (skipped).
    public class Story {
        // A text line (text set), a choice set (labels/branches set) or an end (neither set).
        class Node {
            public string text;
            public List<string> labels;
            public List<List<Node>> branches;
        }

        class Frame {
            public List<Node> block;
            public int at;
        }

        readonly List<(int indent, string body)> lines = new List<(int, string)>();
        readonly List<Frame> stack = new List<Frame>();
        List<Choice> choices = new List<Choice>();
        int pos;

        public Story(string text) {
            foreach (string raw in text.Replace("\r", "").Split('\n')) {
                string body = raw.Trim();
                if (body.Length == 0 || body.StartsWith("//")) continue;
                int indent = 0;
                foreach (char c in raw) {
                    if (c == ' ') indent++;
                    else if (c == '\t') indent += 4;
                    else break;
                }
                lines.Add((indent, body));
            }
            stack.Add(new Frame { block = Parse(-1) });
            Settle();
        }

        public bool canContinue => stack.Count > 0 && Top.block[Top.at].text != null;

        public List<Choice> currentChoices => choices;

        public string Continue() {
            if (!canContinue) throw new InvalidOperationException("Can't continue: the story is at a choice or has ended.");
            string t = Top.block[Top.at++].text;
            Settle();
            return t + "\n";
        }

        public void ChooseChoiceIndex(int index) {
            if (index < 0 || index >= choices.Count) throw new ArgumentOutOfRangeException(nameof(index));
            List<Node> branch = Top.block[Top.at++].branches[index];
            stack.Add(new Frame { block = branch });
            Settle();
        }

        Frame Top => stack[stack.Count - 1];

        // Parses the lines indented deeper than `above` into a block.
        List<Node> Parse(int above) {
            var block = new List<Node>();
            while (pos < lines.Count && lines[pos].indent > above) {
                var (indent, body) = lines[pos];
                if (body.StartsWith("*")) {
                    var set = new Node { labels = new List<string>(), branches = new List<List<Node>>() };
                    while (pos < lines.Count && lines[pos].indent == indent && lines[pos].body.StartsWith("*")) {
                        string c = lines[pos++].body.TrimStart('*').Trim();
                        set.labels.Add(Squash(c.Replace("[", "").Replace("]", "")));
                        string shown = Squash(Regex.Replace(c, @"\[[^\]]*\]?", ""));
                        List<Node> branch = Parse(indent);
                        if (shown.Length > 0) branch.Insert(0, new Node { text = shown });
                        set.branches.Add(branch);
                    }
                    block.Add(set);
                    continue;
                }
                pos++;
                if (body.StartsWith("->")) {
                    block.Add(new Node());
                } else {
                    string t = body.StartsWith("-") ? body.Substring(1).Trim() : body;
                    if (t.Length > 0) block.Add(new Node { text = t });
                }
            }
            return block;
        }

        static string Squash(string s) => Regex.Replace(s, @"\s+", " ").Trim();

        // Moves to the next text line or choice set; an end or running out of lines empties the stack.
        void Settle() {
            choices = new List<Choice>();
            while (stack.Count > 0) {
                Frame f = Top;
                if (f.at >= f.block.Count) {
                    stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                Node n = f.block[f.at];
                if (n.text != null) return;
                if (n.labels == null) {
                    stack.Clear();
                    return;
                }
                for (int i = 0; i < n.labels.Count; i++) choices.Add(new Choice { text = n.labels[i], index = i });
                return;
            }
        }
    }
}

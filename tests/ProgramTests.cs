/*
 * Runs the built DXFReader program as a child process on small DXF drawings written on the fly,
 * then checks its console text and the text files it leaves in its working folder. Pairs, Line,
 * Text and Drawing build group-code pairs into LINE and TEXT entities inside an ENTITIES section.
 * Run writes the drawing as TAM-WAT.DXF in a new temp folder, starts the program there, and
 * returns its output with the folder. Four facts share one run of the sample network; the others
 * build their own drawing to hit one case.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace DXFReader.Tests
{
    /// <summary>
    /// Starts the built program in a fresh folder holding a TAM-WAT.DXF written here, as its
    /// users do, and reads its console output and output files.
    /// </summary>
    public class ProgramTests
    {
        // Pipe 0 ties nodes 1 and 2, pipe 1 nodes 2 and 3; pipe 2 starts at node 3 and ends
        // where no node label reaches. Node 4 meets no pipe. Each node label sits 0.25 up and
        // right of its pipe end, each demand label 0.5 down and left of its node label.
        static readonly string Network = Drawing(
            Line("20", "GRID", "0", "0", "40", "0"),
            Line("21", "PIPE150", "10", "5", "20", "5"),
            Line("22", "PIPE100", "20", "5", "20", "10"),
            Line("23", "PIPE100", "20", "10", "23", "14"),
            Text("24", "NODE-DATA", "10.25", "5.25", "1"),
            Text("25", "NODE-DATA", "20.25", "5.25", "2"),
            Text("26", "NODE-DATA", "20.25", "10.25", "3"),
            Text("27", "NODE-DATA", "30.25", "30.25", "4"),
            Text("28", "DEMANDS", "9.75", "4.75", "12"),
            Text("29", "DEMANDS_P", "19.75", "4.75", "1080"),
            Text("2A", "DEMANDS_I", "19.75", "9.75", "4"));

        /// <summary>
        /// The network is run only on the first access to Value, and every fact that reads it then
        /// shares the same console text and output folder.
        /// </summary>
        static readonly Lazy<(string Console, string Folder)> NetworkRun = new(() => Run(Network));

        /// <summary>
        /// Joins alternating group codes and values, right-aligning each code to three characters
        /// and ending each item in CRLF, so Pairs("0", "LINE") gives "  0\r\nLINE\r\n". Arguments
        /// must come in pairs, because an odd count makes the last read run past the array.
        /// </summary>
        static string Pairs(params string[] codeValue)
        {
            string text = "";
            for (int i = 0; i < codeValue.Length; i += 2)
            {
                text += codeValue[i].PadLeft(3) + "\r\n" + codeValue[i + 1] + "\r\n";
            }
            return text;
        }

        /// <summary>
        /// Group 5 holds the handle, 8 the layer, 10/20 the start point and 11/21 the end point;
        /// both Z values are fixed at 0.
        /// </summary>
        static string Line(string handle, string layer, string xs, string ys, string xe, string ye)
        {
            return Pairs("0", "LINE", "5", handle, "8", layer, "10", xs, "20", ys, "30", "0", "11", xe, "21", ye, "31", "0");
        }

        static string Text(string handle, string layer, string x, string y, string value)
        {
            // Group 40 sets a height of 0.2, and group 1 carries the label text that the program
            // reads as a node number or demand.
            return Pairs("0", "TEXT", "5", handle, "8", layer, "10", x, "20", y, "30", "0", "40", "0.2", "1", value);
        }

        static string Drawing(params string[] entities)
        {
            // Writes only an ENTITIES section followed by EOF, with no HEADER or TABLES section.
            return Pairs("0", "SECTION", "2", "ENTITIES") + string.Concat(entities) + Pairs("0", "ENDSEC", "0", "EOF");
        }

        static (string Console, string Folder) Run(string drawing)
        {
            string folder = Directory.CreateTempSubdirectory("dxfreader").FullName;
            // A null drawing leaves the folder without TAM-WAT.DXF, which is how the missing-file
            // case is set up.
            if (drawing != null)
            {
                File.WriteAllText(Path.Combine(folder, "TAM-WAT.DXF"), drawing);
            }
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "DXFReader.dll"))
            {
                WorkingDirectory = folder,
                RedirectStandardOutput = true
            };
            using (Process program = Process.Start(start))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // output pipe.
                string console = program.StandardOutput.ReadToEnd();
                program.WaitForExit();
                // Every run, including one that fails to read its drawing, must exit with 0 and
                // print the end-of-input trace.
                Assert.Equal(0, program.ExitCode);
                Assert.Contains("At the end of input", console);
                return (console, folder);
            }
        }

        static string[] Lines(string folder, string file)
        {
            // Removing empty entries drops the trailing line break, so each item is one written
            // line.
            return File.ReadAllText(Path.Combine(folder, file)).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void ModelFileHoldsNodesWithDemandsPipesTiedToNodesAndTanks()
        {
            string[] model = Lines(NetworkRun.Value.Folder, "DataA.TXT");

            // Pipe 0 runs from (10,5) to (20,5), giving length 10.00 and diameter 150 from layer
            // PIPE150. Pipe 2 moves 3 by 4, giving length 5.00, and its unreached end is written
            // as node 0. Node 4 is listed although no pipe meets it.
            Assert.Equal(new[]
            {
                "TITLE Dalsalio Water Supply Model",
                "UNIT HW SI",
                "NODE 1 10.25 5.25 10 0.1 12 0.3 1",
                "NODE 2 20.25 5.25 10 0.1 2 0.3 10",
                "NODE 3 20.25 10.25 10 0.1 40 0.3 100",
                "NODE 4 30.25 30.25 10 0.1 0 0.3 0",
                "PIPE 0 1 2 150 10.00 150.0 0.1",
                "PIPE 1 2 3 100 5.00 150.0 0.1",
                "PIPE 2 3 0 100 5.00 150.0 0.1",
                "TANK 1 30000 354 364 360 0.1"
            }, model.Take(10));
            // Only the first TANK line is compared by content; the same count of nine appears when
            // no drawing is found.
            Assert.Equal(9, model.Count(line => line.StartsWith("TANK ")));
        }

        [Fact]
        public void RawPipeListLeavesOutGridLines()
        {
            // Data.TXT lists each non-GRID line by diameter and raw end points, while the GRID
            // line only shows up on the console.
            Assert.Equal(new[]
            {
                "PIPE 150 10 5 20 5 0.1",
                "PIPE 100 20 5 20 10 0.1",
                "PIPE 100 20 10 23 14 0.1"
            }, Lines(NetworkRun.Value.Folder, "Data.TXT"));
            Assert.Contains("Line Definition - Layer - Ignored GRID", NetworkRun.Value.Console);
        }

        [Fact]
        public void LogNamesThePipeWhoseEndNoNodeReaches()
        {
            // Pipe 2 is the only pipe with a loose end, so the log holds one block: the pipe
            // index, its node pair, both end points, the diameter, the length, the handle, and
            // then a dashed rule.
            Assert.Equal(new[]
            {
                " Pipe is not connected at end 2: 2",
                " 3 0",
                " 20,10",
                " 23,14",
                " 100",
                " 5",
                " Handle 23",
                "-------------------------------------------"
            }, Lines(NetworkRun.Value.Folder, "Data.log"));
        }

        [Fact]
        public void NodeListingCountsAndWritesEachConnection()
        {
            // Trimming strips surrounding spaces and any carriage return so that lines compare as
            // bare text.
            string[] counts = NetworkRun.Value.Console.Split('\n').Select(line => line.Trim()).ToArray();

            // Each pair gives a node and its count of pipe ends: node 0 gets one from pipe 2's
            // loose end, node 1 gets one, and nodes 2 and 3 get two each. DataN.txt repeats each
            // node once per connection.
            Assert.Equal(new[] { "0 1", "1 1", "2 2", "3 2" }, counts.SkipWhile(line => line != "0 1").Take(4));
            Assert.Equal(new[] { "0", "1", "2", "2", "3", "3" }, Lines(NetworkRun.Value.Folder, "DataN.txt"));

            // Node numbers above the count of nodes are listed too.
            var sparse = Run(Drawing(
                Line("60", "PIPE150", "10", "5", "20", "5"),
                Text("61", "NODE-DATA", "10.25", "5.25", "7"),
                Text("62", "NODE-DATA", "20.25", "5.25", "9")));

            // The single pipe ties nodes 7 and 9, so each appears once.
            Assert.Equal(new[] { "7", "9" }, Lines(sparse.Folder, "DataN.txt"));
        }

        [Fact]
        public void ConsoleTracesSectionsTablesLayersAndBlocks()
        {
            // Adds a HEADER section, a TABLES section with two layers, and an INSERT of block
            // VALVE carrying an ATTRIB and a SEQEND.
            string drawing = Pairs("0", "SECTION", "2", "HEADER", "9", "$ACADVER", "1", "AC1009", "0", "ENDSEC",
                "0", "SECTION", "2", "TABLES", "0", "TABLE", "2", "LAYER", "70", "2",
                "0", "LAYER", "2", "PIPE150", "70", "0", "0", "LAYER", "2", "NODE-DATA", "70", "0", "0", "ENDTAB", "0", "ENDSEC",
                "0", "SECTION", "2", "ENTITIES",
                "0", "INSERT", "5", "30", "8", "FITTINGS", "2", "VALVE", "66", "1",
                "0", "ATTRIB", "5", "31", "8", "FITTINGS", "0", "SEQEND", "5", "32", "8", "FITTINGS",
                "0", "ENDSEC", "0", "EOF");

            string console = Run(drawing).Console;

            foreach (string trace in new[] { "Read Headers", "Read Tables", "Get the list of layer names LAYER",
                "Layer name PIPE150", "Layer name NODE-DATA", "Read End of Tables", "Read ENDSEC",
                "Insert Block Named VALVE On layer : FITTINGS", "Attribute on Layer  FITTINGS", "Sequence End" })
            {
                Assert.Contains(trace, console);
            }
            // Splitting on the marker yields one more piece than there are matches, so this
            // expects one trace per ENDSEC in the drawing.
            Assert.Equal(3, console.Split("Read ENDSEC").Length - 1);
        }

        [Fact]
        public void MissingDrawingIsReportedAndModelHoldsTitleAndTanksOnly()
        {
            var run = Run(null);

            // With no TAM-WAT.DXF the file name is reported through the generic handler, yet the
            // model still gets 11 lines: the nine TANK lines plus two others.
            Assert.Contains("Generic Exception Handler", run.Console);
            Assert.Contains("TAM-WAT.DXF", run.Console);
            string[] model = Lines(run.Folder, "DataA.TXT");
            Assert.Equal(11, model.Length);
            Assert.Equal(9, model.Count(line => line.StartsWith("TANK ")));
        }

        [Fact]
        public void FirstLabelOfANodeNumberWinsAndNodesAtXUpToTwoAreLeftOut()
        {
            var run = Run(Drawing(
                Text("40", "NODE-DATA", "30", "30", "5"),
                Text("41", "NODE-DATA", "40", "40", "5"),
                Text("42", "NODE-DATA", "2", "8", "6")));

            // Node 5 is labelled twice: the label with handle 40 is kept and the one with handle
            // 41 is reported. Node 6 at x = 2 is left out, so one NODE line remains.
            Assert.Contains("Error 1: Duplicate Node Issue : 5 at handle 41", run.Console);
            Assert.Equal(new[] { "NODE 5 30 30 10 0.1 0 0.3 0" }, Lines(run.Folder, "DataA.TXT").Where(line => line.StartsWith("NODE ")));
        }

        [Fact]
        public void ParkDemandIsDividedAsIntegerAndIndustrialHalvesRoundToEven()
        {
            var run = Run(Drawing(
                Text("50", "NODE-DATA", "10", "10", "7"),
                Text("51", "DEMANDS_P", "9.5", "9.5", "1079"),
                Text("52", "NODE-DATA", "20", "20", "8"),
                Text("53", "DEMANDS_I", "19.5", "19.5", "2.5"),
                Text("54", "DEMANDS_I", "19.5", "19.5", "3.5")));

            // Park demand 1079 yields 1 where 1080 in the network yields 2, and industrial labels
            // 2.5 and 3.5 round to 2 and 4, summing to 6 and written as 60. The last field reads 1
            // for a plain demand label, 10 for a park label, and 100 per industrial label, here
            // 200.
            Assert.Equal(new[] { "NODE 7 10 10 10 0.1 1 0.3 10", "NODE 8 20 20 10 0.1 60 0.3 200" },
                Lines(run.Folder, "DataA.TXT").Where(line => line.StartsWith("NODE ")));
        }
    }
}

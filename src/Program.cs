/*
 * Reads a drawing file of group-code/value line pairs into a table and regroups the pairs into
 * entities. LINE entities become Pipe records, and text labels on node and demand layers become
 * Node and Demands records. Main drives one pass: ImportDXFFile fills the pair table, and the loop
 * over it hands each finished entity to the Check methods, which update the shared constants
 * counters and the NODE, PIPE and DEMANDS arrays. After parsing, NodalDemands sums nearby demand
 * labels into nodes, pipe ends are matched to nodes by position, and the network is written as
 * NODE, PIPE and TANK records. A node-to-pipe incidence table then lists each node once per
 * connected pipe.
 */
using System;
using System.IO;

namespace DXFReader
{
    class Program
    {
        
        /// <summary>
        /// Console trace only. entity[1] is the entity type from the '  0' pair, and odd slots hold
        /// the values of the following pairs, so entity[5] and entity[7] are the values of the
        /// third and fourth pairs. Slots past the entity's length are null and simply fail the
        /// comparisons.
        /// </summary>
        private static void CheckBlocks(string[] entity)
        {

            if (entity[1] == "INSERT")
            {
                System.Console.WriteLine("Insert Block Named " + entity[7] + " On layer : " + entity[5]);
            }

            if (entity[1] == "SEQEND")
            {
                 System.Console.WriteLine("Sequence End ");
            }

            if (entity[1] == "ATTRIB")
            {
                System.Console.WriteLine("Attribute on Layer  " + entity[5]);
            }

        }
        /// <summary>
        /// Stores the value of the second pair of each LAYER table entry at layers[layerNum] and
        /// returns the next free position. Callers must keep the returned value because the index
        /// is passed by value. With a 100-slot array, a 101st layer would throw
        /// IndexOutOfRangeException.
        /// </summary>
        private static int CheckLayerName(string[] entity, int layerNum, string[] layers)
        {

            if (entity[1] == "LAYER")
            {
                System.Console.WriteLine("Layer name " + entity[3]);
                layers[layerNum] = entity[3];
                layerNum++;
             }
            return layerNum;

        }
        /// <summary>
        /// Turns a LINE entity on any layer except GRID into the Pipe at slot Data.NumPipes and
        /// then advances NumPipes. Fields come by position: entity[3] is the handle, entity[5] the
        /// layer, entity[7] and entity[9] the start X and Y, and entity[13] and entity[15] the end
        /// X and Y. It returns 1 for any LINE and passes the incoming flag through otherwise.
        /// </summary>
        private static int CheckLine(string[] entity, int flag2, StreamWriter sw, constants Data, Node[] NODE, Pipe[] PIPE)
        {
            
            string temp;
            if (entity[1] == "LINE")
            {
                if (entity[5] == "GRID")
                {
                    System.Console.WriteLine("Line Definition - Layer - Ignored " + entity[5]);
                }
                else
                {
                    SaveLineData(entity, sw);

                    // The diameter is the three characters starting at index 4 of the layer name,
                    // so a layer named ABCD150 gives 150. A layer name shorter than seven
                    // characters makes Substring throw.
                    temp = entity[5].Substring(4, 3);


                    if (PIPE[Data.NumPipes].Exists != 0)
                    {
                        System.Console.WriteLine("Error 2: Duplicate Pipe Issue : " + PIPE[Data.NumPipes].ToString());
                    }
                    else
                    {
                        PIPE[Data.NumPipes].Exists = 1;
                        PIPE[Data.NumPipes].Xs = Convert.ToDouble(entity[7]);
                        PIPE[Data.NumPipes].Ys = Convert.ToDouble(entity[9]);
                        PIPE[Data.NumPipes].Xe = Convert.ToDouble(entity[13]);
                        PIPE[Data.NumPipes].Ye = Convert.ToDouble(entity[15]);
                        PIPE[Data.NumPipes].D = Convert.ToDouble(temp);
                        // The ID equals the array slot, so the incidence table in Main can index
                        // its rows by ID and scan them as 0..NumPipes-1.
                        PIPE[Data.NumPipes].ID = Data.NumPipes;
                        PIPE[Data.NumPipes].Handle = entity[3];
                        // Distance reads slot Data.NumPipes, so it must run before NumPipes is
                        // incremented below.
                        PIPE[Data.NumPipes].L = Distance(Data, PIPE);
                    }
                    // This runs on both branches, so a slot reported as a duplicate is passed over
                    // rather than reused.
                    Data.NumPipes += 1;
                }
                flag2 = 1;
            }

            return flag2;
        }
        /// <summary>
        /// Writes a console trace for section, table and block markers. entity[1] is the entity
        /// type and entity[3] is the value of the second pair. It changes no state, so its place in
        /// the call order in Main has no effect on results.
        /// </summary>
        private static void CheckOtherData(string[] entity)
        {
            if (entity[3] == "HEADER")
            {
                System.Console.WriteLine("Read Headers");
            }

            if (entity[1] == "ENDSEC")
            {
                System.Console.WriteLine("Read ENDSEC");
            }

            if (entity[3] == "TABLES")
            {
                System.Console.WriteLine("Read Tables");
            }

            if (entity[3] == "VPORT")
            {
                System.Console.WriteLine("Read VPORT");
            }

            if (entity[1] == "VPORT")
            {
                System.Console.WriteLine("Read ACTIVE VPORT");
            }

            if (entity[1] == "ENDTAB")
            {
                System.Console.WriteLine("Read End of Tables");
            }


            if (entity[3] == "LTYPE")
            {
                System.Console.WriteLine("Read Line Types");
            }

            if (entity[1] == "LTYPE")
            {
                System.Console.WriteLine("Read A Particular Line Type " + entity[3]);
            }

            if (entity[3] == "LAYER")
            {
                System.Console.WriteLine("Get the list of layer names " + entity[3]);
            }

            if (entity[3] == "STYLE")
            {
                System.Console.WriteLine("Get the list of style names " + entity[3]);
            }

            if (entity[3] == "VIEW")
            {
                System.Console.WriteLine("Get the list of view names " + entity[3]);
            }

            if (entity[3] == "UCS")
            {
                System.Console.WriteLine("Get UCS Data " + entity[5]);
            }

            if (entity[3] == "ENTITIES")
            {
                System.Console.WriteLine("Get UCS Data " + entity[5]);
            }

            if (entity[1] == "STYLE")
            {
                System.Console.WriteLine("Style name " + entity[3]);
            }

            if (entity[1] == "VIEW")
            {
                System.Console.WriteLine("View name " + entity[3]);
            }

            if (entity[3] == "APPID")
            {
                System.Console.WriteLine("APPID name " + entity[3]);
            }

            if (entity[3] == "DIMSTYLE")
            {
                System.Console.WriteLine("Table name " + entity[3]);
            }

            if (entity[3] == "BLOCKS")
            {
                System.Console.WriteLine("Table name " + entity[3]);
            }

            if (entity[1] == "DIMSTYLE")
            {
                System.Console.WriteLine("DIMSTYLE name " + entity[3]);
            }

            if (entity[1] == "APPID")
            {
                System.Console.WriteLine("Table Type name " + entity[3]);
            }

            if (entity[1] == "BLOCK")
            {
                System.Console.WriteLine("Block name " + entity[3]);
            }

            if (entity[1] == "ENDBLK")
            {
                System.Console.WriteLine("End of Blocks Code " + entity[3]);
            }

            if (entity[1] == "ATTDEF")
            {
                System.Console.WriteLine("Attribute Definition - Layer " + entity[5]);
            }
        }
        /// <summary>
        /// Handles TEXT entities by layer (entity[5]). NODE-DATA labels create the Node whose index
        /// is the label's numeric value. DEMANDS, DEMANDS_P and DEMANDS_I labels append a Demands
        /// record at slot Data.NumDemands with a residential, park or industrial form. The
        /// insertion point is entity[7] and entity[9], and the label value is entity[15], the value
        /// of the eighth pair.
        /// </summary>
        private static int CheckText(string[] entity, int flag2, StreamWriter sw, constants Data, Node[] NODE, Demands[] Demands)
        {
            

            int ID;
            double temp;


            if (entity[1] == "TEXT")
            {
                if (entity[5] == "NODE-DATA")
                {
                    // The label value is both the array index and the node ID, so it must lie in
                    // 0..MaxNodes-1 (0..4999) or the lookup throws.
                    ID = Convert.ToInt32(entity[15]);

                    // A second label with the same number is only reported. The first position is
                    // kept and NumNodes is not counted again.
                    if (NODE[ID].Exists != 0)
                    {
                        System.Console.WriteLine("Error 1: Duplicate Node Issue : " + NODE[ID].ID.ToString() + " at handle " + entity[3]);
                    }
                    else
                    {
                        NODE[ID].Exists = 1;
                        NODE[ID].ID = Convert.ToInt32(entity[15]);
                        NODE[ID].X = Convert.ToDouble(entity[7]);
                        NODE[ID].Y = Convert.ToDouble(entity[9]);
                        Data.NumNodes += 1;
                    }
                }

                if (entity[5] == "DEMANDS")
                {
                    Demands[Data.NumDemands].Exists = 1;
                    Demands[Data.NumDemands].ID = Convert.ToInt32(entity[15]);
                    // The 0.5 shift on both axes moves the label point so NodalDemands can match
                    // it to a node within Tolerance. For example, a label at (9.5, 19.5) is stored
                    // as (10, 20).
                    Demands[Data.NumDemands].X = Convert.ToDouble(entity[7]) + 0.5;
                    Demands[Data.NumDemands].Y = Convert.ToDouble(entity[9]) + 0.5;
                    Demands[Data.NumDemands].Form = Data.Residential;
                    Data.NumDemands += 1;
                }

                if (entity[5] == "DEMANDS_P")
                {
                    Demands[Data.NumDemands].Exists = 1;
                    Demands[Data.NumDemands].ID = Convert.ToInt32(entity[15]);
                    Demands[Data.NumDemands].X = Convert.ToDouble(entity[7]) + 0.5;
                    Demands[Data.NumDemands].Y = Convert.ToDouble(entity[9]) + 0.5;
                    Demands[Data.NumDemands].Form = Data.Park;

                    Data.NumDemands += 1;
                }

                if (entity[5] == "DEMANDS_I")
                {
                    Demands[Data.NumDemands].Exists = 1;
                    // Industrial labels may carry a decimal value. Convert.ToInt32(string) throws
                    // FormatException on text such as 12.5, so the value is parsed as a double and
                    // rounded by Convert.ToInt32(double), which rounds halves to even: 12.5 gives
                    // 12 and 13.5 gives 14.
                    try
                    {
                        Demands[Data.NumDemands].ID = Convert.ToInt32(entity[15]);
                    }
                    catch (Exception)
                    {
                        temp = Convert.ToDouble(entity[15]);
                        Demands[Data.NumDemands].ID = Convert.ToInt32(temp);
                    }
                    Demands[Data.NumDemands].X = Convert.ToDouble(entity[7]) + 0.5;
                    Demands[Data.NumDemands].Y = Convert.ToDouble(entity[9]) + 0.5;
                    Demands[Data.NumDemands].Form = Data.Industrial;
                    Data.NumDemands += 1;
                }

                // Any TEXT entity counts as recognised, even on a layer that none of the branches
                // handle.
                flag2 = 1;
            }

            return flag2;

        }
        /// <summary>
        /// Returns the squared X difference of the pipe at slot Data.NumPipes when i is 1, and the
        /// squared Y difference for any other i. Squaring makes the direction of the line
        /// irrelevant.
        /// </summary>
        private static double DeltaDistanceXY(constants Data, Pipe[] PIPE, int i)
        {
            
            double dXY = 0;


            if (1 == i)
            {
                double X = PIPE[Data.NumPipes].Xs - PIPE[Data.NumPipes].Xe;

                dXY = X * X;
            }
            else
            {
                double Y = PIPE[Data.NumPipes].Ys - PIPE[Data.NumPipes].Ye;

                dXY = Y * Y;
            }


            return dXY;
        }
        /// <summary>
        /// Gives the length of the pipe at slot Data.NumPipes as the square root of the summed
        /// squares. For example, start (0, 0) and end (3, 4) give sqrt(9 + 16) = 5.
        /// </summary>
        private static double Distance(constants Data, Pipe[] PIPE)
        {
            double x = DeltaDistanceXY(Data, PIPE, 1);
            double y = DeltaDistanceXY(Data, PIPE, 2);

            double l = Math.Sqrt(x + y);

            return l;
        }
        /// <summary>
        /// Reads the input file line by line into set, alternating between column 0 (group code)
        /// and column 1 (value). count is the number of complete pairs and flag is the column for
        /// the next line; both persist through ref. A trailing code with no value is stored but not
        /// counted. Any exception, including a missing file or more pairs than the 100000 rows of
        /// set, is written to the console, and the pairs read so far remain. The method returns
        /// Done in every case.
        /// </summary>
        private static string ImportDXFFile(string[,] set, ref int count, ref int flag)
        {
            String line;

            try
            {
                //Pass the file path and file name to the StreamReader constructor
                using (StreamReader sr = new StreamReader("TAM-WAT.DXF"))
                {
                    while ((line = sr.ReadLine()) != null)
                    {

                        set[count, flag] = line;
                        if (flag == 1)
                        {
                            flag = 0;
                            count += 1;
                        }
                        else
                        {
                            flag = 1;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Generic Exception Handler: {0}", e.ToString());
            }
            return "Done";
        }
        /// <summary>
        /// Allocates MaxDemands (50000) Demands objects up front. Parsed labels fill them from slot
        /// 0, with NumDemands as the next free index.
        /// </summary>
        private static Demands[] InitializeDemands(constants Data)
        {

            Demands[] DEMANDS = new Demands[Data.MaxDemands];
            for (int i = 0; i != Data.MaxDemands; i++)
            {
                DEMANDS[i] = new Demands();
            }

            return DEMANDS;
        }
        /// <summary>
        /// Fills every slot with a fresh object so the parse steps can set fields at any index
        /// without null checks. A default Exists of 0 marks a slot as unused.
        /// </summary>
        private static Node[] InitializeNodes(constants Data)
        {
            
            Node[] NODE = new Node[Data.MaxNodes];
            for (int i = 0; i != Data.MaxNodes; i++)
            {
                NODE[i] = new Node();
            }

            return NODE;
        }
        /// <summary>
        /// Allocates MaxPipes (5000) Pipe objects, which CheckLine fills in order from slot 0.
        /// </summary>
        private static Pipe[] InitializePipes(constants Data)
        {

            Pipe[] PIPE = new Pipe[Data.MaxPipes];
            for (int i = 0; i != Data.MaxPipes; i++)
            {
                PIPE[i] = new Pipe();
            }

            return PIPE;
        }

        /// <summary>
        /// Runs the whole pipeline in a fixed order: parse pairs into entities, attach demands to
        /// nodes, match pipe ends to nodes, write DataA.TXT and Data.log, then build the incidence
        /// list in DataN.txt. Each step reads the counts and arrays that earlier steps filled, so
        /// the order cannot be changed.
        /// </summary>
        static void Main(string[] args)
        {
            //instantiate constants
            constants Data = new constants();
            //initialize the nodes , demands and pipes
            Node[] NODE = InitializeNodes(Data);
            Demands[] DEMANDS = InitializeDemands(Data);
            Pipe[] PIPE = InitializePipes(Data);
            
            // Pre-sets IDs for the first 100 slots, which parsed nodes and demands overwrite. This
            // requires MaxNodes and MaxDemands to be at least 100.
            for (int n = 0; n < 100; n++)
            {
                NODE[n].ID = n;
                DEMANDS[n].ID = n;
            }


            // Each row holds one code/value pair, so the file may hold at most 100000 pairs.
            String[,] set = new String[100000, 2];


            int j, k, l;

            int count = 0; int flag = 0;

            //import the dxf file into an array for parsing
            ImportDXFFile(set, ref count,ref flag);

            //reset counters
            j = 0; k = 0; l = 0;
            // Working buffer for one entity. Slots 0 and 1 hold the '  0' pair and each further
            // pair fills the next two slots, so 2000 slots hold 1000 pairs.
            string[] entity = new string[Data.EntityLength];

            int layerNum = 0;
            int flag2 = 0;
            string[] layers = new string[100];

            System.Console.WriteLine("Count of Objects is : " + count.ToString());

            // Receives the raw PIPE lines that SaveLineData writes for each accepted LINE.
            StreamWriter sw = new StreamWriter("Data.TXT");


            for (j = 0; j < count; j++)
            {
                // A group code of "  0" starts a new entity. The entity collected so far is
                // processed only after at least one entity has been gathered, which is what k != 0
                // marks.
                if (set[j, 0] == "  0")
                {
                    if (k != 0)
                    {
                        //THe Other Data Checker is just FILLER for an if section that is finished in the pattern
                        //Basically if we don't need anything in an info type field we can take that out...
                        CheckOtherData(entity);
                        // CheckLine and CheckText each return 1 when they recognise the entity and
                        // otherwise pass flag2 through. After both calls, flag2 is 1 if either
                        // matched, which lets UnknownEntity mark the rest.
                        flag2 = CheckLine(entity, flag2, sw, Data, NODE, PIPE);
                        flag2 = CheckText(entity, flag2, sw, Data, NODE, DEMANDS);
                        CheckBlocks(entity);
                        layerNum = CheckLayerName(entity, layerNum, layers);
                        UnknownEntity(flag2);
                        // Clearing every slot stops values from a longer previous entity leaking
                        // into the fixed-position checks of the next one.
                        ZeroEntityMatrix(Data.EntityLength, entity);
                        flag2 = 0;
                    }

                    // Starts the next entity with this '  0' pair. The entity begun by the last '
                    // 0' pair in the file is collected but never checked, since checking only
                    // happens when another '  0' arrives.
                    ResetEntityCounter(set, j, ref k, ref l, entity);

                }
                else
                {
                    // Any other pair is appended after the current one. This also sets k to 1, so
                    // pairs read before the first '  0' are still processed as an entity.
                    AppendEntityPair(set, j, ref l, entity, ref k);
                }

            }
            sw.Close();
            // Demands are summed into nodes only after all entities are read, because node and
            // demand labels can appear in any order in the file.
            NodalDemands(Data, NODE, DEMANDS);
            
            int i;


            for (i = 0; i != Data.MaxNodes; i++)
            {
                //first get the node
                if (NODE[i].Exists == 1)
                {
                    // Node labels are compared against pipe ends shifted by 0.25 on each axis. For
                    // example, a node at (10.25, 5.25) matches a pipe start or end at (10, 5) when
                    // both differences are strictly below Tolerance (0.0005).
                    double Xn = NODE[i].X - 0.25;
                    double Yn = NODE[i].Y-0.25;

                    for (j = 0; j != Data.NumPipes; j++)
                    {
                        double X = PIPE[j].Xs;
                        double Y = PIPE[j].Ys;
                        //distance between node and pipe
                        double DX = Xn - X;
                        double DY = Yn - Y;
                        if (Math.Abs(DX) < Data.Tolerance)
                        {
                            if (Math.Abs(DY) < Data.Tolerance)
                            {
                                    // When several nodes match the same end, the highest-indexed
                                    // node wins because later matches overwrite earlier ones. An
                                    // end with no match keeps 0, which Pipe.print reports as
                                    // unconnected.
                                    PIPE[j].N1 = NODE[i].ID;
                            }
                        }

                        X = PIPE[j].Xe;
                        Y = PIPE[j].Ye;
                        DX =Xn - X;
                        DY = Yn - Y;
                    if (Math.Abs(DX) < Data.Tolerance)
                        {
                            if (Math.Abs(DY) < Data.Tolerance)
                            {
                                    PIPE[j].N2 = NODE[i].ID;
                            }
                        }
                    }
                }
            }

            // The Data.TXT writer is already closed, so sw is reused here for DataA.TXT. Both
            // writers are flushed and closed when the using block ends.
            using (StreamWriter swL = new StreamWriter("Data.log"))
            using(sw = new StreamWriter("DataA.TXT"))
            {

                // The embedded newline makes this write two lines of output.
                sw.WriteLine("TITLE Dalsalio Water Supply Model\nUNIT HW SI");
                for (i = 0; i < Data.MaxNodes; i++)
                {
                    if (NODE[i].Exists == 1)
                    {
                        // Only nodes with X greater than 2 are written, although every existing
                        // node took part in pipe matching and demand summing.
                        if (NODE[i].X > 2)
                        {
                            Node.print(sw, NODE[i]);
                    }
                }
                }

                for (i = 0; i < Data.NumPipes; i++)
                {
                    Pipe.print(sw, swL, PIPE, i);
                }
                // The tank block is written only when the argument equals Data.Dalsalio.
                TankData(Data, sw, Data.Dalsalio);
            }

            // Receives the node list built from the incidence table below.
            StreamWriter sw2 = new StreamWriter("DataN.txt");

            // Filled as [pipe ID, node ID]; both limits are 5000, so either order fits. The table
            // holds 25 million ints.
            int[,] Connections = new int[Data.MaxNodes, Data.MaxPipes];

            for (i = 0; i != Data.NumPipes; i++)
            {
                int f0 = PIPE[i].N1;
                int f1 = PIPE[i].N2;
                int pid = PIPE[i].ID;
                // An unmatched end has node 0, so it is recorded against node 0.
                Connections[pid, f0] = 1;
                Connections[pid, f1] = 1;
            }
            // Marker that replaces each 1 in the table during the scan below; the output loop then
            // looks only for this value.
            int assigned = -1;
            int cntr = 0;
            int cntr2 = 0;
            //map the pipes to the nodes and work out the intermediate matrix
            for (i = 0; i != Data.MaxNodes; i++)
            {
                cntr = 0;
                for (j = 0; j != Data.NumPipes; j++)
                {
                    //temp value, assign if there are no previously assigned end nodes in the position
                    if (Connections[j, i] == 1)
                    {
                        // cntr counts the pipes reaching node i. A pipe with both ends at the same
                        // node sets one cell, so it counts once.
                        cntr = cntr + 1;
                        //but due to the delay we need to assign a new value everytime the node is visited
                        if (j == 0)
                        {
                            if (i == 1)
                            {
                                Connections[j, i] = assigned;
                                cntr2 += 1;
                            }
                        }
                        
                        // Every cell still holding 1 becomes assigned. A cell already changed by
                        // the j == 0, i == 1 branch is negative here, so it is not counted twice.
                        if (Connections[j, i] > 0)
                        {
                            Connections[j, i] = assigned;
                            cntr2 += 1;
                        }
                    }
                }

                // Prints the node index and pipe count for every node slot, including slots with
                // no node.
                System.Console.Write(i.ToString() + " " + cntr.ToString());
                System.Console.WriteLine("");
            }

            for (i = 0; i != Data.MaxNodes; i++)
            {
                cntr = 0;
                for (j = 0; j != Data.NumPipes; j++)
                {
                    // Writes the node index once per connected pipe, so a node reached by three
                    // pipes appears three times, in node order.
                    if (Connections[j, i] == assigned)
                    {
                        sw2.WriteLine(i.ToString());
                    }
                }
            }
            
            sw2.Close();

            System.Console.WriteLine("At the end of input");
        }
        /// <summary>
        /// For every existing node, adds each demand whose stored point lies within Tolerance in
        /// both X and Y. Residential adds the label value, park adds the value divided by 540 with
        /// integer division (1080 gives 2, 539 gives 0), and industrial adds ten times the value.
        /// DemandType adds 1, 10 or 100, so its decimal digits count the labels of each form; two
        /// residential and one industrial give 102.
        /// </summary>
        private static void NodalDemands(constants Data, Node[] NODE, Demands[] Demands)
        {

            for (int i = 0; i != Data.MaxNodes; i++)
            {
                if (NODE[i].Exists == 1)
                {
                    double X = NODE[i].X;
                    double Y = NODE[i].Y;

                    for (int j = 0; j != Data.NumDemands; j++)
                    {
                        double XX = Demands[j].X;
                        double YY = Demands[j].Y;
                        //distance between node and demand
                        double DX =X - XX;
                        double DY=Y - YY;
                        int ID, form;
                        ID= Demands[j].ID;
                        form=Demands[j].Form ;
                        if (Math.Abs(DX) < Data.Tolerance)
                        {
                            if (Math.Abs(DY) < Data.Tolerance)
                            {
                                if (form == Data.Residential)
                                {
                                        NODE[i].Demand += ID;
                                        NODE[i].DemandType += 1;
                                }
                                else if (form == Data.Park)
                                {
                                        NODE[i].Demand += ID / 540;
                                        NODE[i].DemandType += 10;
                                }
                                else if (form == Data.Industrial)
                                {
                                        NODE[i].Demand += ID * 10;
                                        NODE[i].DemandType += 100;

                                    }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the first 20 entries of the array to null. The array must have at least 20 entries
        /// or the loop throws.
        /// </summary>
        private static void ResetData(string[] set)
        {
            for (int i = 0; i < 20; i++)
            {
                set[i] = null;
            }
        }
        /// <summary>
        /// Copies pair iCount into the next two entity slots at gCount and advances gCount by two.
        /// flag1 is set to 1 to record that an entity has content. More than 1000 pairs in one
        /// entity would run past the 2000-slot buffer.
        /// </summary>
        private static void AppendEntityPair(string[,] set, int iCount, ref int gCount, string[] entity, ref int flag1)
        {
            entity[gCount] = set[iCount, 0];
            gCount += 1;
            entity[gCount] = set[iCount, 1];
            gCount += 1;
            flag1 = 1;
        }
        /// <summary>
        /// Begins a new entity: counts it in eCount, rewinds gCount to 0 and stores the '  0' pair,
        /// so entity[1] holds the type name the Check methods test.
        /// </summary>
        private static void ResetEntityCounter(string[,] set, int iCount, ref int eCount, ref int gCount, string[] entity)
        {
            eCount += 1;
            gCount = 0;
            entity[gCount] = set[iCount, 0];
            gCount += 1;
            entity[gCount] = set[iCount, 1];
            gCount += 1;
        }
        /// <summary>
        /// Writes a PIPE line with the diameter from the layer name, the raw start and end
        /// coordinate text, and a fixed 0.1. It uses the same Substring(4, 3) as CheckLine, so the
        /// same seven-character minimum applies.
        /// </summary>
        private static void SaveLineData(string[] entity, StreamWriter sw)
        {
            string temp = entity[5].Substring(4, 3);

            sw.WriteLine("PIPE " + temp + " " + entity[7] + " " + entity[9] + " " + entity[13] + " " + entity[15] + " 0.1");
        }
        /// <summary>
        /// Each TANK record is a hard-coded line that does not depend on parsed data. The literal
        /// embeds newlines, so one WriteLine emits all of them.
        /// </summary>
        private static void TankData(constants Data, StreamWriter sw,int h)
        {

            if (Data.Dalsalio == h)
            {
                sw.WriteLine("TANK 1 30000 354 364 360 0.1\n" +
                    "TANK 293 30000 590 600 595 0.1\n" +
                    "TANK 323 30000 455 464 460 0.1\n" +
                    "TANK 335 30000 455.5 464 460 0.1\n" +
                    "TANK 517 30000 455 464 460 0.1\n" +
                    "TANK 608 30000 507 517.3 515 0.1\n" +
                    "TANK 643 30000 451 460.2 455 0.1\n" +
                    "TANK 666 30000 451 460.2 455 0.1\n" +
                    "TANK 833 30000 451 460.2 455 0.1");
            }
        }

        /// <summary>
        /// Writes a single space for each entity that neither CheckLine nor CheckText recognised,
        /// so skipped entities show as spaces in the console trace.
        /// </summary>
        private static void UnknownEntity(int flag2)
        {
            if (flag2 == 0)
            {
                System.Console.Write(" ");
            }
        }
        /// <summary>
        /// Nulls the first entityLength slots; a value larger than the array length would throw.
        /// </summary>
        private static void ZeroEntityMatrix(int entityLength, string[] entity)
        {
            for (int i = 0; i < entityLength; i++)
            {
                entity[i] = null;
            }
        }

        /// <summary>
        /// Fixed limits and category codes, plus the running counts that the parse steps update.
        /// </summary>
        public class constants
        {
            public int EntityLength
            {
                get { return entityLength; }
            }
            public int NumDemands
            {
                get { return numDemands; }
                set { numDemands = value; }
            }
            public int NumNodes
            {
                get { return numNodes; }
                set { numNodes = value; }
            }
            public int NumPipes
            {
                get { return numPipes; }
                set { numPipes = value; }
            }
            public int Industrial
            {
                get { return industrial; }
            }
            public int MaxDemands
            {
                get { return maxDemands; }
            }
            public int MaxNodes
            {
                get { return maxNodes; }
            }
            public int MaxPipes
            {
                get { return maxpipes; }
            }
            public int Park
            {
                get { return park; }
            }
            public int Residential
            {
                get { return residential; }
            }
            public int Dalsalio
            {
                get { return dalsalio; }
            }
            public double Tolerance
            {
                get { return tol; }
            }

            /// <summary>
            /// Sets the size of the per-entity buffer: 2000 slots, two per pair.
            /// </summary>
            const int entityLength = 2000;
            /// <summary>
            /// These form codes are stored in Demands.Form and compared in NodalDemands, so they
            /// must differ from each other and from the default of -1.
            /// </summary>
            const int industrial = 3;
            const int maxDemands = 50000;
            /// <summary>
            /// This also bounds node IDs, since a node's label value is used as its index.
            /// </summary>
            const int maxNodes = 5000;
            const int maxpipes = 5000;
            const int park = 2;
            const int residential = 1;
            /// <summary>
            /// Used as a strict bound on both the X and Y differences in position matching.
            /// </summary>
            const double tol = 0.0005;
            /// <summary>
            /// Running counts. NumDemands and NumPipes are also the next free slot in their arrays,
            /// while NumNodes only counts, because nodes are placed by ID.
            /// </summary>
            int numDemands = 0;
            int numNodes = 0;
            int numPipes = 0;
            /// <summary>
            /// Compared with TankData's argument; the property exposes no setter.
            /// </summary>
            int dalsalio = 1;
        }

        /// <summary>
        /// One demand label. The default form of -1 matches no category in NodalDemands.
        /// </summary>
        public class Demands
        {
            public int Form
            {
                get { return form; }
                set { form = value; }
            }
            public int ID
            {
                get { return id; }
                set { id = value;}
            }
            public int Node
            {
                get { return node; }
                set { node = value; }
            }
            public int Exists
            {
                get { return exists; }
                set { exists = value; }
            }
            public double X
            {
                get { return x; }
                set { x = value; }
            }
            public double Y
            {
                get { return y; }
                set { y = value; }
            }
            /// <summary>
            /// Writes nothing and returns 1.
            /// </summary>
            public static int print(StreamWriter sw, Demands I)
            {
                return 1;
            }

            int exists = 0;
            int form = -1;
            int id = 0;
            int node = 0;
            double x = 0.0;
            double y = 0.0;

        }

        /// <summary>
        /// A junction created from a NODE-DATA label. Exists 1 marks the slot as in use, and Demand
        /// and DemandType accumulate in NodalDemands.
        /// </summary>
        class Node
        {
            public int Demand
            {
                get { return demand; }
                set { demand = value; }
            }
            public int DemandType
            {
                get { return demandtype; }
                set { demandtype = value; }
            }
            public double E
            {
                get { return e; }
                set { e = value; }
            }
            public int Exists
            {
                get { return exists; }
                set { exists = value; }
            }
            public int ID
            {
                get { return id; }
                set { id = value; }
            }
            public double X
            {
                get { return x; }
                set { x = value; }
            }
            public double Y
            {
                get { return y; }
                set { y = value; }
            }
            /// <summary>
            /// Writes one NODE record with ID, X, Y, E, a fixed 0.1, Demand, a fixed 0.3 and
            /// DemandType. Doubles are formatted in the current culture.
            /// </summary>
            public static int print(StreamWriter sw, Node I)
            {
                sw.WriteLine("NODE " + I.ID + " " + I.X + " " + I.Y + " " + I.E + " 0.1 " + I.Demand.ToString() + " 0.3 " + I.DemandType.ToString());
                
                return 1;
            }

            int demand = 0;
            int demandtype = 0;
            /// <summary>
            /// E defaults to 10 and is written as is unless it is set.
            /// </summary>
            double e = 10;
            int exists = 0;
            int id = 0;
            double x = 0.0;
            double y = 0.0;
        }

        /// <summary>
        /// A straight pipe segment from a LINE entity. N1 and N2 are the node IDs at the start and
        /// end, and stay 0 when unmatched.
        /// </summary>
        class Pipe
        {
            public double D
            {
                get { return d; }
                set { d = value; }
            }
            public int Exists
            {
                get { return exists; }
                set { exists = value; }
            }
            public string Handle
            {
                get { return handle; }
                set { handle = value; }
            }

            public int ID
            {
                get { return id; }
                set { id = value; }
            }
            public double L
            {
                get { return len; }
                set { len = value; }
            }
            public int N1
            {
                get { return n1; }
                set { n1 = value; }
            }
            public int N2
            {
                get { return n2; }
                set { n2 = value; }
            }
            public double Xe
            {
                get { return xe; }
                set { xe = value; }
            }
            public double Xs
            {
                get { return xs; }
                set { xs = value; }
            }
            public double Ye
            {
                get { return ye; }
                set { ye = value; }
            }
            public double Ys
            {
                get { return ys; }
                set { ys = value; }
            }
            /// <summary>
            /// Logs to swL any pipe with an end still at 0, along with its node IDs, coordinates,
            /// diameter, length and handle. It then always writes the PIPE record to sw, with the
            /// length rounded to two decimals (5 becomes 5.00) and fixed values 150.0 and 0.1.
            /// </summary>
            public static int print(StreamWriter sw, StreamWriter swL, Pipe[] PIPE, int I)
            {

                int error = 0;
                if (PIPE[I].N1 == 0)
                {
                    swL.Write(" Pipe is not connected at end 1: {0}  ", I);
                    error = 1;
                }
                if (PIPE[I].N2 == 0)
                {
                    swL.Write(" Pipe is not connected at end 2: {0}", I);
                    error = 1;
                }
                if (error == 1)
                {
                    swL.WriteLine("\n " + PIPE[I].N1.ToString() + " " + PIPE[I].N2.ToString());
                    swL.WriteLine(" " + PIPE[I].Xs.ToString() + "," + PIPE[I].Ys.ToString());
                    swL.WriteLine(" " + PIPE[I].Xe.ToString() + "," + PIPE[I].Ye.ToString());
                    swL.WriteLine(" " + PIPE[I].D.ToString());
                    swL.WriteLine(" " + PIPE[I].L.ToString());
                    swL.WriteLine(" Handle " + PIPE[I].Handle);
                    swL.WriteLine("-------------------------------------------");
                }

                sw.WriteLine("PIPE " + PIPE[I].ID.ToString() + " " + PIPE[I].N1.ToString() + " " + PIPE[I].N2.ToString() + " " + PIPE[I].D.ToString()
                    + " " + PIPE[I].L.ToString("0.00") + " 150.0 0.1");
                
                return 1;
            }

            double d = 0.0;
            int exists = 0;
            /// <summary>
            /// The handle holds the text 0 until CheckLine sets it from entity[3].
            /// </summary>
            string handle = "0";
            int id = 0;
            double len = 0.0;
            int n1 = 0;
            int n2 = 0;
            double xe = 0.0;
            double xs = 0.0;
            double ye = 0.0;
            double ys = 0.0;

        }
    }
}

/*
 * These tests build visual-script graphs as XML strings with small helpers, load each one into a
 * scene object that holds a CVslBehaviour and a CGraph, then call StandInEngine.Step and check the
 * graph's state, its node and contact values, and the "VSL LOG" lines in the captured Log. Scene
 * puts the XML into the behaviour's private asset field before the object is activated, so the
 * asset is there when the components wake. The serialization tests write nodes into Dralavia.Xml
 * elements, read them back and compare a flattened text form. The variable tests save into an
 * in-memory IVSLSerializable, and the function-node tests read sub-graph XML from a static
 * dictionary through a nested node class.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Dralavia.VSL;
using Game;
using UnityEngine;
using Xunit;

/// <summary>Visual scripts run by CGraph from the graph XML of their CVslBehaviour.</summary>
public class VslTests : GameTest
{
    // ---- graph XML as the editor writes it ----

    static string Graph(string nodes, string links = "")
    {
        // The links argument defaults to empty, so a graph of nodes alone still gets an empty
        // links element.
        return "<graph><nodes>" + nodes + "</nodes><links>" + links + "</links></graph>";
    }

    /// <summary>A node element; each extra is a contact element or an attribute text.</summary>
    static string Node(int id, string type, string attributes = "", params string[] contacts)
    {
        // The attributes text goes in raw before the closing '>', so it must already be
        // well-formed attribute text such as variable="21". Names are "n" plus the id. For
        // example, Node(2, "Log", "", Value("String", "hi")) yields <node id="2" type="Log"
        // name="n2" ><contact name="String" value="hi"/></node>.
        return "<node id=\"" + id + "\" type=\"" + type + "\" name=\"n" + id + "\" " + attributes + ">" + string.Concat(contacts) + "</node>";
    }

    /// <summary>
    /// This writes a contact element with no direction or type, which only sets a value on a
    /// contact the node type already has.
    /// </summary>
    static string Value(string contact, string value)
    {
        return "<contact name=\"" + contact + "\" value=\"" + value + "\"/>";
    }

    /// <summary>
    /// This writes a contact element with a direction and type but no value. Function Input and
    /// Function Output nodes use it to declare their contacts, and the function node then mirrors
    /// them.
    /// </summary>
    static string Declared(string contact, string direction, string type)
    {
        return "<contact name=\"" + contact + "\" direction=\"" + direction + "\" type=\"" + type + "\"/>";
    }

    /// <summary>
    /// Each link joins the start node's output contact to the end node's input contact, both named
    /// by node id and contact name.
    /// </summary>
    static string Link(int startNode, string startContact, int endNode, string endContact)
    {
        return "<link startNode=\"" + startNode + "\" startContact=\"" + startContact + "\" endNode=\"" + endNode + "\" endContact=\"" + endContact + "\"/>";
    }

    /// <summary>The scene object: a CVslBehaviour holding the graph asset and the CGraph that runs it, awake together.</summary>
    static CGraph Scene(string xml)
    {
        GameObject go = new GameObject("Graph");
        // The object starts inactive so that neither component wakes before the XML asset is in
        // place.
        go.SetActive(false);
        CVslBehaviour behaviour = go.AddComponent<CVslBehaviour>();
        // m_XMLAsset is private, so reflection sets it. The field name must match CVslBehaviour's
        // field exactly, or GetField returns null and SetValue throws.
        typeof(CVslBehaviour).GetField("m_XMLAsset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, new TextAsset(xml));
        CGraph graph = go.AddComponent<CGraph>();
        // Activating the object wakes both components with the asset already set. The test at 103
        // shows that a CGraph with no behaviour stays uninitialized.
        go.SetActive(true);
        return graph;
    }

    static T NodeOf<T>(CGraph graph, int id) where T : CNode
    {
        // The cast throws InvalidCastException when the node with this id is not a T.
        return (T)graph.NodeContainer.GetNode(id);
    }

    static T OutputOf<T>(CGraph graph, int id, string contact) where T : CNodeContact
    {
        return (T)graph.NodeContainer.GetNode(id).GetOutput(contact);
    }

    List<string> VslLines()
    {
        // Log comes from GameTest. Lines are split on '\n' and trimmed of '\r', and only those
        // containing "VSL LOG" are kept, so other log output does not change the counts. Prefixes
        // such as "Warning: " stay in the text.
        return Log.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Contains("VSL LOG")).ToList();
    }

    // ---- Run a graph ----

    [Fact]
    public void AGraphRunsItsQueuedNodesOnePerFrameUntilItsEndNodeHasUpdated()
    {
        // Two Start chains share this graph, and only the first reaches End.
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Log", "", Value("String", "first")) + Node(3, "End") +
            Node(4, "Start") + Node(5, "Log", "", Value("String", "second")),
            Link(1, "Out", 2, "In") + Link(2, "Out", 3, "In") + Link(4, "Out", 5, "In")));

        Assert.True(graph.Initialized);
        Assert.False(graph.IsDone);
        // One Step is enough for the chain 1→2→3 to log and reach End.
        StandInEngine.Step();

        Assert.True(graph.IsDone);
        Assert.Equal(new[] { "[Vsl] VSL LOG (ID:002): first" }, VslLines());
        // Once the graph is done, further steps run nothing, so the second chain's "second" never
        // appears.
        StandInEngine.Step(3);
        Assert.Single(VslLines());
    }

    [Fact]
    public void AGraphWithoutAnEndNodeNeverEndsAndKeepsRunningItsQueue()
    {
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Log", "", Value("String", "first")) + Node(4, "Start") + Node(5, "Log", "", Value("String", "second")),
            Link(1, "Out", 2, "In") + Link(4, "Out", 5, "In")));

        // With no End, the first step logs one line and later steps go on to run the second chain.
        StandInEngine.Step();
        Assert.Single(VslLines());
        StandInEngine.Step(5);
        Assert.False(graph.IsDone);
        Assert.Equal(new[] { "[Vsl] VSL LOG (ID:002): first", "[Vsl] VSL LOG (ID:005): second" }, VslLines());
    }

    [Fact]
    public void AGraphWithoutItsBehaviourWaitsForInitializeWhichRunsOnlyOnce()
    {
        // This object never gets a behaviour before it wakes, so stepping leaves the graph
        // uninitialized.
        GameObject go = new GameObject("Graph");
        CGraph graph = go.AddComponent<CGraph>();
        StandInEngine.Step();
        Assert.False(graph.Initialized);
        Assert.False(graph.IsDone);

        CVslBehaviour behaviour = go.AddComponent<CVslBehaviour>();
        typeof(CVslBehaviour).GetField("m_XMLAsset", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(behaviour, new TextAsset(Graph(Node(1, "Start") + Node(2, "End"), Link(1, "Out", 2, "In"))));
        // Initialize is called by hand with the behaviour, and a second call throws
        // InvalidOperationException.
        graph.Initialize(behaviour);
        Assert.Throws<System.InvalidOperationException>(() => graph.Initialize(behaviour));
        StandInEngine.Step();
        Assert.True(graph.IsDone);
    }

    [Fact]
    public void ANodeRegisteredForPeriodicUpdateRunsOnceASecond()
    {
        // This Log node has no links, so only the periodic registration can run it.
        CGraph graph = Scene(Graph(Node(2, "Log", "", Value("String", "tick"))));
        graph.NodeContainer.RegisterForPeriodicUpdate(NodeOf<CVSLNode>(graph, 2));

        // Quick steps within the first second log nothing. After the 1100 ms sleep, three steps
        // give exactly one line, so the node runs once per elapsed second and not once per step.
        StandInEngine.Step(3);
        Assert.Empty(VslLines());
        System.Threading.Thread.Sleep(1100);
        StandInEngine.Step(3);
        Assert.Single(VslLines());

        // After unregistering, another second plus a step adds no line.
        graph.NodeContainer.UnregisterForPeriodicUpdate(NodeOf<CVSLNode>(graph, 2));
        System.Threading.Thread.Sleep(1100);
        StandInEngine.Step();
        Assert.Single(VslLines());
    }

    [Fact]
    public void AValueInputKeepsOnlyItsLastLinkWhileAnExecInputKeepsThemAll()
    {
        // Random Int with Min 1 and MaxExclusive 2 always gives 1, and with 4 and 5 always gives
        // 4. Both feed Log's String input, but only node 3's later link stays, so node 2's output
        // has no connections and every line prints 4. Both exec links into Log's In (from 3 and 5)
        // are kept.
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Random Int", "", Value("Min", "1"), Value("MaxExclusive", "2")) +
            Node(3, "Random Int", "", Value("Min", "4"), Value("MaxExclusive", "5")) + Node(4, "Log") + Node(5, "Start"),
            Link(1, "Out", 2, "In") + Link(2, "Out", 3, "In") + Link(2, "RandomValue", 4, "String") + Link(3, "RandomValue", 4, "String") +
            Link(3, "Out", 4, "In") + Link(5, "Out", 4, "In")));

        Assert.Empty(OutputOf<CIntContact>(graph, 2, "RandomValue").Connections);
        Assert.Equal(2, NodeOf<CVSLNode>(graph, 4).GetInput("In").Connections.Count);
        StandInEngine.Step();
        int first = VslLines().Count;
        StandInEngine.Step();
        // A second step logs again, which confirms that the exec link from node 5 also drives the
        // Log.
        Assert.True(VslLines().Count > first);
        Assert.All(VslLines(), l => Assert.Equal("[Vsl] VSL LOG (ID:004): 4", l));
    }

    // ---- Execution flow ----

    [Fact]
    public void ExecContactsRunTheChainThroughLogFlipFlopAndRandomInt()
    {
        // Flip Flop's Set fires On Set, which runs Log 4. Log 4 loops back into Reset, which fires
        // On Reset, so Value ends false. Verbosity Warning adds the "Warning: " prefix, and Random
        // Int with 3 and 6 gives a value from 3 to 5.
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Log", "", Value("String", "go"), Value("Verbosity", "Warning")) +
            Node(3, "Flip Flop") + Node(4, "Log", "", Value("String", "on set")) + Node(5, "Log", "", Value("String", "on reset")) +
            Node(6, "Random Int", "", Value("Min", "3"), Value("MaxExclusive", "6")) + Node(7, "End"),
            Link(1, "Out", 2, "In") + Link(2, "Out", 3, "Set") + Link(3, "On Set", 4, "In") + Link(4, "Out", 3, "Reset") +
            Link(3, "On Reset", 5, "In") + Link(5, "Out", 6, "In") + Link(6, "Out", 7, "In")));

        StandInEngine.Step();

        Assert.True(graph.IsDone);
        Assert.Equal(new[] { "Warning: [Vsl] VSL LOG (ID:002): go", "[Vsl] VSL LOG (ID:004): on set", "[Vsl] VSL LOG (ID:005): on reset" }, VslLines());
        Assert.False(NodeOf<CFlipFlopNode>(graph, 3).Value);
        Assert.False(OutputOf<CBoolContact>(graph, 3, "Value").Value);
        Assert.InRange(OutputOf<CIntContact>(graph, 6, "RandomValue").Value, 3, 5);
    }

    // ---- Values ----

    [Fact]
    public void ValuesPassFromOutputsToInputsAndAreClamped()
    {
        // Random Int always gives 7. Clamp Int with bounds 0..5 turns 7 into 5, and Clamp with
        // bounds 1.5..4.5 turns 5 into 4.5. Logs 5 and 6 have no exec link yet still print,
        // because a value arriving at an input updates the node. Start's Started output reaches
        // Log 6 as "True".
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Random Int", "", Value("Min", "7"), Value("MaxExclusive", "8")) +
            Node(3, "Clamp Int", "", Value("Min", "0"), Value("Max", "5")) + Node(4, "Clamp", "", Value("Min", "1.5"), Value("Max", "4.5")) +
            Node(5, "Log") + Node(6, "Log") + Node(7, "End"),
            Link(1, "Out", 2, "In") + Link(2, "RandomValue", 3, "Value") + Link(3, "Value", 4, "Value") + Link(4, "Value", 5, "String") +
            Link(1, "Started", 6, "String") + Link(2, "Out", 7, "In")));

        StandInEngine.Step();

        Assert.True(graph.IsDone);
        Assert.Equal(5, OutputOf<CIntContact>(graph, 3, "Value").Value);
        Assert.Equal(4.5f, OutputOf<CFloatContact>(graph, 4, "Value").Value);
        Assert.Contains("[Vsl] VSL LOG (ID:005): 4.5", VslLines());
        Assert.Contains("[Vsl] VSL LOG (ID:006): True", VslLines());
    }

    [Fact]
    public void ANodeReachedTwiceByValuesUpdatesOncePerPassAndFiresNoExecWhileReached()
    {
        // Clamp 4 is reached twice, once through Clamp Int 3 (which gives 5) and once directly
        // into its Max (which gets 7), so it outputs 5. Log 5 prints once per pass, and its Out
        // never runs Log 6, so "after" never appears.
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Random Int", "", Value("Min", "7"), Value("MaxExclusive", "8")) +
            Node(3, "Clamp Int", "", Value("Min", "0"), Value("Max", "5")) + Node(4, "Clamp") + Node(5, "Log") +
            Node(6, "Log", "", Value("String", "after")) + Node(8, "Start"),
            Link(1, "Out", 2, "In") + Link(2, "RandomValue", 3, "Value") + Link(3, "Value", 4, "Value") + Link(2, "RandomValue", 4, "Max") +
            Link(4, "Value", 5, "String") + Link(5, "Out", 6, "In") + Link(8, "Out", 2, "In")));

        StandInEngine.Step();
        Assert.Equal(new[] { "[Vsl] VSL LOG (ID:005): 5" }, VslLines());
        // On the second step Start 8 runs Random Int again, which makes a second pass and adds
        // exactly one more line.
        StandInEngine.Step();
        Assert.Equal(2, VslLines().Count);
    }

    [Theory]
    [InlineData("Clamp", "Max", 7)]
    [InlineData("Clamp", "Value", 2)]
    [InlineData("Clamp Int", "Min", 7)]
    [InlineData("Clamp Int", "Value", 2)]
    public void AClampWithoutABoundPassesTheValueThroughAndWithoutAValueClampsZero(string clamp, string removed, int expected)
    {
        // The inputs are Min 2, Max 5 and Value 7. Removing either bound passes 7 through
        // unclamped. Removing Value clamps zero up to Min, so the output is 2.
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Random Int", "", Value("Min", "7"), Value("MaxExclusive", "8")) +
            Node(3, clamp, "", Value("Min", "2"), Value("Max", "5")) + Node(4, "End"),
            Link(1, "Out", 2, "In") + Link(2, "RandomValue", 3, "Value") + Link(2, "Out", 3, "In") + Link(3, "Out", 4, "In")));
        CVSLNode node = NodeOf<CVSLNode>(graph, 3);
        // The contact is removed after the scene has woken but before the first step runs the
        // node.
        node.RemoveContact(node.GetInput(removed));

        StandInEngine.Step();

        Assert.Equal(expected.ToString(), ((CTypedNodeContact)node.GetOutput("Value")).GetValueAsObject().ToString());
    }

    static string Text(Dralavia.Xml.XmlNode node)
    {
        // A node is flattened as name(attr=value,...)[children], applied recursively. Attribute
        // order is kept, so comparing two of these strings also checks the order.
        return node.Name + "(" + string.Join(",", node.Attributes.Select(a => a.Name + "=" + a.InnerText)) + ")[" + string.Join(",", node.ChildNodes.Select(Text)) + "]";
    }

    [Fact]
    public void WhatANodeSerializesTheContainerReadsBackIntoTheSameNode()
    {
        // The Variables constant adds nodes 20 and 21, so five node kinds are round-tripped.
        CGraph graph = Scene(Graph(
            Node(2, "Log", "", Value("String", "hi"), Value("Verbosity", "Error")) + Node(3, "Get-Set Float", "variable=\"21\"", Value("Value", "2.5")) +
            Node(4, "Function Output", "", Declared("Where", "Input", "Vector3 Contact")) + Variables));

        foreach (int id in new[] { 2, 3, 4, 20, 21 })
        {
            var written = new Dralavia.Xml.XmlElement("node");
            var contacts = new Dictionary<CNodeContact, Dralavia.Xml.XmlElement>();
            // The dictionary collects one element for each contact the node writes, and 256 checks
            // that this count equals all of the copy's contacts.
            graph.NodeContainer.GetNode(id).Serialize(written, contacts, false);
            // CreateNodeFromXML rebuilds a node from what Serialize wrote, and the copy is written
            // again into a fresh element for comparison.
            CNode copy = graph.NodeContainer.CreateNodeFromXML(written);
            var rewritten = new Dralavia.Xml.XmlElement("node");
            copy.Serialize(rewritten, new Dictionary<CNodeContact, Dralavia.Xml.XmlElement>(), false);

            Assert.Equal(Text(written), Text(rewritten));
            Assert.Equal(graph.NodeContainer.GetNode(id).GetType(), copy.GetType());
            Assert.Equal(copy.InputContacts.Count + copy.OutputContacts.Count, contacts.Count);
        }

        Assert.Contains("contact(name=String,direction=Input,type=String Contact,value=hi)", Text(Write(graph, 2)));
        Assert.Contains("contact(name=Verbosity,direction=Input,type=Log Verbosity,value=Error)", Text(Write(graph, 2)));
        Assert.Contains("variable=21", Text(Write(graph, 3)));
        Assert.Contains("value=2.5", Text(Write(graph, 3)));
        Assert.Contains("contact(name=Where,direction=Input,type=Vector3 Contact)", Text(Write(graph, 4)));
        // The written variable uses its name attribute "score" and puts serializeToSaveGame before
        // initialValue, which is not the order in the source XML. It has no child elements.
        Assert.Equal("node(id=21,type=Float Variable,name=score,serializeToSaveGame=True,initialValue=1.5)[]", Text(Write(graph, 21)));
    }

    static Dralavia.Xml.XmlElement Write(CGraph graph, int id)
    {
        var element = new Dralavia.Xml.XmlElement("node");
        graph.NodeContainer.GetNode(id).Serialize(element, new Dictionary<CNodeContact, Dralavia.Xml.XmlElement>(), false);
        return element;
    }

    // ---- Variables ----

    /// <summary>The savegame store the game hands to the nodes: values kept as text, read back typed.</summary>
    class CSavedValues : IVSLSerializable
    {
        /// <summary>
        /// Values are stored as text and parsed with the invariant culture, so "1.5" reads the same
        /// under any locale. Reading a missing key throws KeyNotFoundException from the indexer.
        /// </summary>
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
        public void Set(string key, string value) { Values[key] = value; }
        public void Set(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public bool GetBool(string key) { return bool.Parse(Values[key]); }
        public int GetInt(string key) { return int.Parse(Values[key], CultureInfo.InvariantCulture); }
        public float GetFloat(string key) { return float.Parse(Values[key], CultureInfo.InvariantCulture); }
    }

    /// <summary>
    /// Only the float variable sets serializeToSaveGame. The bool variable writes nothing to a
    /// save, as 312 checks.
    /// </summary>
    const string Variables =
        "<node id=\"20\" type=\"Bool Variable\" name=\"opened\" initialValue=\"False\"/>" +
        "<node id=\"21\" type=\"Float Variable\" name=\"score\" initialValue=\"1.5\" serializeToSaveGame=\"True\"/>";

    [Fact]
    public void GetSetNodesReadSetAndAddVariablesThatGoToTheSavegameAndBack()
    {
        // Exec runs 2, then 3, then 4. Add puts 1.5 + 2 = 3.5 into score. Set stores Started
        // (True) into opened. Get copies 3.5 onto node 4's Value output.
        CGraph graph = Scene(Graph(
            Variables + Node(1, "Start") + Node(2, "Get-Set Float", "variable=\"21\"", Value("Value", "2")) +
            Node(3, "Get-Set Bool", "variable=\"20\"") + Node(4, "Get-Set Float", "variable=\"21\"") + Node(5, "End"),
            Link(1, "Out", 2, "Add") + Link(2, "Out", 3, "Set") + Link(1, "Started", 3, "Value") + Link(3, "Out", 4, "Get") + Link(4, "Out", 5, "In")));
        Assert.Equal(1.5f, NodeOf<CFloatVariableNode>(graph, 21).Value);

        StandInEngine.Step();

        Assert.True(graph.IsDone);
        Assert.True(NodeOf<CBoolVariableNode>(graph, 20).Value);
        Assert.Equal(3.5f, NodeOf<CFloatVariableNode>(graph, 21).Value);
        Assert.Equal(3.5f, OutputOf<CFloatContact>(graph, 4, "Value").Value);
        // Changing the variables marks the container Dirty.
        Assert.True(graph.NodeContainer.Dirty);

        var save = new CSavedValues();
        var bools = new CSavedValues();
        NodeOf<CFloatVariableNode>(graph, 21).SerializeToSavegame(save);
        NodeOf<CBoolVariableNode>(graph, 20).SerializeToSavegame(bools);
        Assert.Empty(bools.Values);
        // A fresh graph starts score at its initial 1.5, and loading the save brings it back to
        // 3.5.
        CGraph loaded = Scene(Graph(Variables));
        NodeOf<CFloatVariableNode>(loaded, 21).DeSerializeFromSaveGame(save);
        Assert.Equal(3.5f, NodeOf<CFloatVariableNode>(loaded, 21).Value);
    }

    [Fact]
    public void TheQuestCounterCountsEachFrameWhileIncrementHoldsAndItsCountComesBackFromTheSavegame()
    {
        // The counter node is named by its full class name. Start's Started output holds Increment
        // true, so Count rises by one on each step and reaches 4 after four steps.
        string xml = Graph(Node(1, "Start") + Node(2, "Dralavia.VSL.CQuestCounterNode"), Link(1, "Started", 2, "Increment"));
        CGraph graph = Scene(xml);

        StandInEngine.Step(4);
        Assert.Equal(4, OutputOf<CIntContact>(graph, 2, "Count").Value);

        var save = new CSavedValues();
        CVSLNode counter = NodeOf<CVSLNode>(graph, 2);
        Assert.True(counter.HasSavegameSerialization);
        counter.SerializeToSavegame(save);
        // The count is saved under the key "c" as invariant text.
        Assert.Equal("4", save.Values["c"]);

        // This graph has no link into Increment, so after loading, three steps leave Count at the
        // restored 4.
        CGraph loaded = Scene(Graph(Node(2, "Dralavia.VSL.CQuestCounterNode") + Node(3, "Start"), Link(3, "Out", 2, "In")));
        NodeOf<CVSLNode>(loaded, 2).DeSerializeFromSaveGame(save);
        StandInEngine.Step(3);
        Assert.Equal(4, OutputOf<CIntContact>(loaded, 2, "Count").Value);
    }

    // ---- Function nodes ----

    /// <summary>A graph user's function node: its sub-graphs are the function assets it knows by name.</summary>
    public class CTestFunctionNode : CFunctionNode
    {
        /// <summary>
        /// All function tests share this static map. Each test writes the entries it needs before
        /// building its scene.
        /// </summary>
        public static readonly Dictionary<string, string> Assets = new Dictionary<string, string>();

        public override CVSLNodeContainer GetNodeContainer()
        {
            // Each call builds a new container whose ParentFunction is this node, which lets the
            // inner nodes' ParentContainer lead back to the function, as 391 checks.
            CVSLNodeContainer container = new CVSLNodeContainer();
            container.ParentFunction = this;
            return container;
        }

        public override TextAsset GetFunctionAssetByName(string name)
        {
            string xml;
            // An unknown name gives null instead of an asset.
            return Assets.TryGetValue(name, out xml) ? new TextAsset(xml) : null;
        }
    }

    /// <summary>Clamps X to 0..10 into Y on Run, then Done; Where passes through.</summary>
    static readonly string ClampFunction = Graph(
        Node(1, "Function Input", "", Declared("Run", "Output", "Exec Contact"), Declared("X", "Output", "Float Contact"), Declared("Where", "Output", "Vector3 Contact")) +
        Node(2, "Clamp", "", Value("Min", "0"), Value("Max", "10")) +
        Node(3, "Function Output", "", Declared("Done", "Input", "Exec Contact"), Declared("Y", "Input", "Float Contact"), Declared("Where", "Input", "Vector3 Contact")),
        Link(1, "Run", 2, "In") + Link(1, "X", 2, "Value") + Link(2, "Value", 3, "Y") + Link(2, "Out", 3, "Done") + Link(1, "Where", 3, "Where"));

    /// <summary>Outside the game assembly the factory finds the node class by its assembly-qualified name.</summary>
    static readonly string Function = typeof(CTestFunctionNode).AssemblyQualifiedName;

    [Fact]
    public void AFunctionNodeRunsItsSubGraphThroughTheContactsItMirrors()
    {
        // Random Int gives 12, ClampTo10 turns it into 10, and Done runs Set, which stores 10 in
        // score.
        CTestFunctionNode.Assets["ClampTo10"] = ClampFunction;
        CGraph graph = Scene(Graph(
            Node(1, "Start") + Node(2, "Random Int", "", Value("Min", "12"), Value("MaxExclusive", "13")) +
            Node(5, Function, "functionName=\"ClampTo10\"") + Node(6, "Get-Set Float", "variable=\"21\"") + Node(7, "End") + Variables,
            Link(1, "Out", 2, "In") + Link(2, "RandomValue", 5, "X") + Link(2, "Out", 5, "Run") + Link(5, "Y", 6, "Value") +
            Link(5, "Done", 6, "Set") + Link(6, "Out", 7, "In")));
        CTestFunctionNode function = NodeOf<CTestFunctionNode>(graph, 5);
        // The inputs mirror Function Input's declared outputs, and the outputs mirror Function
        // Output's declared inputs, each in declaration order.
        Assert.Equal(new[] { "Run", "X", "Where" }, function.InputContacts.Select(c => c.Name));
        Assert.Equal(new[] { "Done", "Y", "Where" }, function.OutputContacts.Select(c => c.Name));
        ((CVector3Contact)function.GetInput("Where")).Value = new Vector3(1, 2, 3);

        StandInEngine.Step();

        Assert.True(graph.IsDone);
        Assert.Equal(10f, NodeOf<CFloatVariableNode>(graph, 21).Value);
        Assert.Equal(new Vector3(1, 2, 3), ((CVector3Contact)function.GetOutput("Where")).Value);
        // "5:2" is node 2 inside the container of function node 5.
        CVSLNode clamp = graph.NodeContainer.GetNodeByFullQualifiedID("5:2");
        Assert.IsType<CClampNode>(clamp);
        Assert.Same(function.Container, clamp.ParentContainer);
        Assert.Equal("5:2", clamp.ParentContainer.GetFullQualifiedId(clamp.ID));
    }

    [Fact]
    public void AFullIdDescendsThroughNestedFunctionsAndAnUnknownOneGivesNull()
    {
        CTestFunctionNode.Assets["ClampTo10"] = ClampFunction;
        // Outer nests a ClampTo10 function node with id 3, so its Clamp is reached by the id
        // 7:3:2.
        CTestFunctionNode.Assets["Outer"] = Graph(Node(1, "Function Input") + Node(2, "Function Output") + Node(3, Function, "functionName=\"ClampTo10\""));
        CGraph graph = Scene(Graph(Node(1, "Start") + Node(7, Function, "functionName=\"Outer\"")));
        CVSLNodeContainer top = graph.NodeContainer;

        CVSLNode clamp = top.GetNodeByFullQualifiedID("7:3:2");
        Assert.IsType<CClampNode>(clamp);
        Assert.Equal("7:3", clamp.ParentContainer.GetNamespace());
        Assert.Equal("7:3:2", clamp.ParentContainer.GetFullQualifiedId(2));
        Assert.Equal("", top.GetNamespace());
        Assert.Equal("1", top.GetFullQualifiedId(1));
        Assert.IsType<CStartNode>(top.GetNodeByFullQualifiedID("1"));
        // Each of these fails in a different way: 9 has no node, x is not an id, 7:9:2 has no
        // inner node 9, 1:2 tries to descend into a Start node, and x:2 has an unusable prefix.
        foreach (string unknown in new[] { "9", "x", "7:9:2", "1:2", "x:2" })
            Assert.Null(top.GetNodeByFullQualifiedID(unknown));
    }

    [Fact]
    public void AnUpdateRequestedInsideAFunctionQueuesTheFunctionNodeSoItKeepsRunning()
    {
        // Go drives the inner counter's Increment, and its Count is mirrored out through Function
        // Output.
        CTestFunctionNode.Assets["Counter"] = Graph(
            Node(1, "Function Input", "", Declared("Run", "Output", "Exec Contact"), Declared("Go", "Output", "Bool Contact")) +
            Node(2, "Dralavia.VSL.CQuestCounterNode") + Node(3, "Function Output", "", Declared("Count", "Input", "Int Contact")),
            Link(1, "Run", 2, "In") + Link(1, "Go", 2, "Increment") + Link(2, "Count", 3, "Count"));
        CGraph graph = Scene(Graph(Node(1, "Start") + Node(5, Function, "functionName=\"Counter\""), Link(1, "Started", 5, "Go") + Link(1, "Out", 5, "Run")));
        CTestFunctionNode function = NodeOf<CTestFunctionNode>(graph, 5);

        StandInEngine.Step();
        // The inner counter's update request puts the outer function node into the top container's
        // queue.
        Assert.Contains(function, graph.NodeContainer.UpdateQueue);
        int count = ((CIntContact)function.GetOutput("Count")).Value;
        Assert.True(count > 0);
        StandInEngine.Step(3);
        // Later steps keep raising Count, which shows the queued function node keeps running its
        // sub-graph.
        Assert.True(((CIntContact)function.GetOutput("Count")).Value > count);
    }
}

/*
 * Two math nodes clamp a number: each Update reads the "Value", "Min" and "Max" input contacts by
 * name, limits the value with Mathf.Clamp and writes the result to the "Value" output contact; the
 * float and int versions follow the same steps.
 */
using System;
using System.Reflection;
using UnityEngine;

using Dralavia.VSL;

[Obfuscation(Feature = "renaming", ApplyToMembers = false)]
[VSLNode("Clamp", "Math/")]
[NodeInputContact("Value", typeof(CFloatContact))]
[NodeInputContact("Min", typeof(CFloatContact))]
[NodeInputContact("Max", typeof(CFloatContact))]
[NodeOutputContact("Value", typeof(CFloatContact))]
public class CClampNode : CVSLNode
{
    public override void Update()
    {
        base.Update();
        var valIn = GetInput("Value") as CGenericNodeContactValue<float>;
        var min = GetInput("Min") as CGenericNodeContactValue<float>;
        var max = GetInput("Max") as CGenericNodeContactValue<float>;
        var valOut = GetOutput("Value") as CGenericNodeContactValue<float>;
        // A missing "Value" input leaves the result at 0, so with Min 2 and Max 5 the output
        // becomes 2.
        float result = 0;
        if (valIn != null)
            result = valIn.Value;

        // Clamping needs both bounds; if either contact is missing, the value passes through
        // unchanged.
        if (min != null && max != null)
            result = Mathf.Clamp(result, min.Value, max.Value);

        if (valOut != null)
            valOut.Value = result;
    }
}


[VSLNode("Clamp Int", "Math/")]
[NodeInputContact("Value", typeof(CIntContact))]
[NodeInputContact("Min", typeof(CIntContact))]
[NodeInputContact("Max", typeof(CIntContact))]
[NodeOutputContact("Value", typeof(CIntContact))]
public class CClampIntNode : CVSLNode
{
    public override void Update()
    {
        base.Update();
        var valIn = GetInput("Value") as CGenericNodeContactValue<int>;
        var min = GetInput("Min") as CGenericNodeContactValue<int>;
        var max = GetInput("Max") as CGenericNodeContactValue<int>;
        var valOut = GetOutput("Value") as CGenericNodeContactValue<int>;
        int result = 0;
        if (valIn != null)
            result = valIn.Value;

        // The int overload keeps the result whole, e.g. 7 with bounds 0 and 5 gives 5.
        if (min != null && max != null)
            result = Mathf.Clamp(result, min.Value, max.Value);

        if (valOut != null)
            valOut.Value = result;
    }
}

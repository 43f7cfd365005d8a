/*
 * Carries parameter-hint data: the candidate functions, the index of the parameter being entered,
 * and an optional untyped symbol object. Symbol is the only member that can still be set after
 * construction.
 */
using System;
using System.Collections.Generic;

namespace RalneRa.ProjectSystem;

public class InsightInfo
{
    public InsightInfo(IEnumerable<IFunctionInfo> functions, int currentParameterIndex, Object? symbol)
    {
        Functions = functions;

        CurrentParameterIndex = currentParameterIndex;

        Symbol = symbol;
    }

    public int CurrentParameterIndex { get; private set; }

    public object? Symbol { get; set; }

    public IEnumerable<IFunctionInfo> Functions { get; private set; }
}

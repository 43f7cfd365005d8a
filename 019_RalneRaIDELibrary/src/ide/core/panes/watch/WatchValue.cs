/*
 * Tree node for one debugger value in the watch window. Arrays and complex values load their
 * children lazily, with properties listed first. Editable nodes let the user type another name;
 * the node then fetches a sibling value and replaces its own value with it. UpdateValue swaps in a
 * fresh value, raises notifications only for the parts that changed, and marks the node as changed
 * when asked to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.TreeView;
using NLog;
using RalneRa.Debugger;
using RalneRa.ProjectSystem;
using RalneRa.Tools;
using RalneRa.UI.Panes.CodeEditor;

namespace RalneRa.UI.Panes.Watch
{
  public class WatchValue : SharpTreeNode
  {
    static NLog.ILogger logger = LogManager.GetCurrentClassLogger();
    private readonly bool canEditAndDelete;
    /// <summary>
    /// When set, this overrides Value.Name as the displayed text; editing the node sets it to the
    /// name the user typed.
    /// </summary>
    private string explicitName;

    public WatchValue(VarValue value, bool canEditAndDelete, string explicitName = null)
    {
      this.Value = value;
      this.canEditAndDelete = canEditAndDelete;
      this.explicitName = explicitName;

      // Children are fetched only when the node is first expanded, through LoadChildren.
      this.LazyLoading = value.IsArray || value.IsComplex;
      // The icon is chosen from property or variable, static or instance, and private or public.
      // For example, a private static property gets PrivateStaticProperty.
      if (value.IsProperty)
        if (value.IsStatic)
          if (value.IsPrivate)
            Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PrivateStaticProperty);
          else
            Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PublicStaticProperty);
        else if (value.IsPrivate)
          Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PrivateProperty);
        else
          Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PublicProperty);
      else if (value.IsStatic)
        if (value.IsPrivate)
          Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PrivateStaticVariable);
        else
          Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PublicStaticVariable);
      else if (value.IsPrivate)
        Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PrivateVariable);
      else
        Icon = SymbolTypeToIconMapper.GetImageSource(SymbolType.PublicVariable);
    }

    /// <summary>
    /// This is set only by UpdateValue, and is true when tracking was requested and the displayed
    /// value differs from before.
    /// </summary>
    public bool HasChanged { get; set; }

    public override object Text => this.explicitName ?? this.Value.Name;
    public string DataType => this.Value.TypeName;
    public string DisplayValue => this.Value.DisplayValue;

    public override bool CanExpandRecursively => this.Value.IsArray || this.Value.IsComplex;
    public override bool IsEditable => this.canEditAndDelete;
    public override object ToolTip => this.Value.Name;
    public VarValue Value { get; set; }
    public override object Icon { get; }

    public override string LoadEditText() => Text.ToString();

    /// <summary>
    /// Children created by LoadChildren pass false for the flag, so they can never be deleted or
    /// edited; a selection with any such node blocks deletion of the whole selection.
    /// </summary>
    public override bool CanDelete(SharpTreeNode[] nodes) => nodes.All(n => n is WatchValue wv && wv.canEditAndDelete);

    public override void Delete(SharpTreeNode[] nodes)
    {
      foreach (var n in nodes)
        n.Parent.Children.Remove(n);
    }


    /// <summary>
    /// The sort is stable, so properties come first. Array elements keep their original order
    /// within each group, while other values are sorted by name. Example: fields b and a plus
    /// property z give z, a, b. On failure a warning is logged and the children added so far
    /// remain.
    /// </summary>
    protected override async void LoadChildren()
    {
      AsyncHelper.CaptureContext();
      try
      {
        IEnumerable<VarValue> children = await this.Value.GetChildValuesAsync();

        if (this.Value.IsArray)
          children = children.OrderByDescending(x => x.IsProperty);
        else
          children = children.OrderByDescending(x => x.IsProperty).ThenBy(x => x.Name);

        foreach (var value in children)
          this.Children.Add(new WatchValue(value, false, null));
      }
      catch (Exception x)
      {
        logger.Warn(x, "Failed to load child nodes");
      }
    }

    /// <summary>
    /// True is returned right away; the lookup finishes later, and the node changes only if it
    /// succeeds.
    /// </summary>
    public override bool SaveEditText(string value)
    {
      this.EditValue(value);
      return true;
    }

    /// <summary>
    /// The typed name is stored before UpdateValue so that Text shows it. Passing false clears
    /// HasChanged. Clearing the children and resetting LazyLoading makes the next expansion load
    /// children of the new value.
    /// </summary>
    private async void EditValue(string name)
    {
      AsyncHelper.CaptureContext();
      try
      {
        var newValue = await this.Value.GetSiblingValueAsync(name);
        this.explicitName = name;
        this.UpdateValue(newValue, false);
        this.Children.Clear();
        this.LazyLoading = this.Value.IsArray || this.Value.IsComplex;
      }
      catch (Exception x)
      {
        logger.Warn(x, "Failed to update watch value");
      }
    }

    /// <summary>
    /// Example: display "1" becoming "2" with trackChange true sets HasChanged to true and raises
    /// DisplayValue. HasChanged is raised on every call, while the other properties are raised only
    /// when they differ.
    /// </summary>
    public void UpdateValue(VarValue newValue, bool trackChange)
    {
      this.HasChanged = trackChange && newValue.DisplayValue != this.Value.DisplayValue;
      var oldValue = this.Value;
      this.Value = newValue;

      if (oldValue.Name != newValue.Name)
      {
        this.RaisePropertyChanged(nameof(this.Text));
        this.RaisePropertyChanged(nameof(this.ToolTip));
      }

      if (oldValue.TypeName != newValue.TypeName)
        this.RaisePropertyChanged(nameof(this.DataType));

      if (oldValue.DisplayValue != newValue.DisplayValue)
        this.RaisePropertyChanged(nameof(this.DisplayValue));

      if (oldValue.IsArray != newValue.IsArray || oldValue.IsComplex != newValue.IsComplex)
        this.RaisePropertyChanged(nameof(this.CanExpandRecursively));

      this.RaisePropertyChanged(nameof(this.HasChanged));
    }
  }
}

// Part of the stand-in for Office's core interop assembly "office" (Office is not available here): Excel's command bars
// (the context menus, by name) holding controls that add-ins add, find by type/id/tag and delete; Execute clicks a button
// as a user would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using stdole;

namespace Microsoft.Office.Core.InMemory
{
    public class InMemoryCommandBars : CommandBars
    {
        private readonly List<InMemoryCommandBar> bars;

        public InMemoryCommandBars(params string[] names)
        {
            bars = names.Select(n => new InMemoryCommandBar(n)).ToList();
        }

        public CommandBar this[object Index] => Index is string name
            ? bars.FirstOrDefault(b => string.Equals(b.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"Value does not fall within the expected range ('{name}').")
            : bars[(int)Index - 1];

        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null)
        {
            return bars.SelectMany(b => InMemoryCommandBarControls.Descendants(b.Controls)).FirstOrDefault(c =>
                (IsMissing(Type) || c.Type == (MsoControlType)Type)
                && (IsMissing(Id) || c.Id == (int)Id)
                && (IsMissing(Tag) || c.Tag == (string)Tag)
                && (IsMissing(Visible) || !(bool)Visible || c.Visible));
        }

        internal static bool IsMissing(object value)
        {
            return value == null || value is Missing;
        }

        public IEnumerator GetEnumerator()
        {
            return bars.GetEnumerator();
        }
    }

    public class InMemoryCommandBar : CommandBar
    {
        internal InMemoryCommandBar(string name)
        {
            Name = name;
            Controls = new InMemoryCommandBarControls();
        }

        public string Name { get; }
        public CommandBarControls Controls { get; }
    }

    public class InMemoryCommandBarControls : CommandBarControls
    {
        private readonly List<InMemoryCommandBarControl> controls = new List<InMemoryCommandBarControl>();

        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            var type = InMemoryCommandBars.IsMissing(Type) ? MsoControlType.msoControlButton : (MsoControlType)Type;
            var id = InMemoryCommandBars.IsMissing(Id) ? 1 : (int)Id;
            InMemoryCommandBarControl control = type == MsoControlType.msoControlPopup
                ? new InMemoryCommandBarPopup(this, id)
                : new InMemoryCommandBarButton(this, type, id);
            controls.Insert(InMemoryCommandBars.IsMissing(Before) ? controls.Count : (int)Before - 1, control);
            return control;
        }

        internal void Remove(InMemoryCommandBarControl control)
        {
            controls.Remove(control);
        }

        internal static IEnumerable<InMemoryCommandBarControl> Descendants(CommandBarControls controls)
        {
            return ((InMemoryCommandBarControls)controls).controls.SelectMany(c =>
                new[] { c }.Concat(c is InMemoryCommandBarPopup popup ? Descendants(popup.Controls) : Enumerable.Empty<InMemoryCommandBarControl>()));
        }

        public IEnumerator GetEnumerator()
        {
            return controls.ToList().GetEnumerator();
        }
    }

    public abstract class InMemoryCommandBarControl : CommandBarControl
    {
        private readonly InMemoryCommandBarControls parent;

        internal InMemoryCommandBarControl(InMemoryCommandBarControls parent, MsoControlType type, int id)
        {
            this.parent = parent;
            Type = type;
            Id = id;
        }

        public MsoControlType Type { get; }
        public int Id { get; }
        public string Tag { get; set; } = "";
        public string Caption { get; set; } = "";
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;

        public void Delete(object Temporary = null)
        {
            parent.Remove(this);
        }
    }

    public class InMemoryCommandBarButton : InMemoryCommandBarControl, CommandBarButton
    {
        internal InMemoryCommandBarButton(InMemoryCommandBarControls parent, MsoControlType type, int id) : base(parent, type, id)
        {
        }

        public int FaceId { get; set; }
        public IPictureDisp Picture { get; set; }
        public IPictureDisp Mask { get; set; }

        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            bool cancelDefault = false;
            Click?.Invoke(this, ref cancelDefault);
        }
    }

    public class InMemoryCommandBarPopup : InMemoryCommandBarControl, CommandBarPopup
    {
        internal InMemoryCommandBarPopup(InMemoryCommandBarControls parent, int id) : base(parent, MsoControlType.msoControlPopup, id)
        {
        }

        public CommandBarControls Controls { get; } = new InMemoryCommandBarControls();
    }
}

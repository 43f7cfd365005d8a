/*
 * Defines text ranges and groups of related ranges. A Segment covers the half-open range from
 * Position to Position + Length. A SegmentGroup returns its segments sorted by position each time
 * they are read. Once a segment with Position -1 is added, the group stays empty for good.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.ProjectSystem;

public struct Segment
{
    public int Position { get; private set; }

    public int Length { get; private set; }

    public Segment(int position, int length)
    {
        Position = position;
        Length = length;
    }

    public string Get(string text)
    {
        return text.Substring(Position, Length);
    }

    public bool IsInPosition(int position)
    {
        // Half-open: with Position 3 and Length 2, positions 3 and 4 match but position 5 does
        // not.
        return Position <= position && position < Position + Length;
    }
}

public class SegmentGroup
{
    private readonly List<Segment> _segments = new List<Segment>();
    private bool _error;

    public IEnumerable<Segment> Segments
    {
        get
        {
            if (_error)
            {
                return Array.Empty<Segment>();
            }

            return _segments.OrderBy(s => s.Position);
        }
    }

    public Option<Segment> GetSelected(int caretPosition)
    {
        // Unlike IsInPosition, the end here is inclusive, so a caret at 5 still selects segment
        // (3,2). When several segments match, the one with the lowest position wins.
        return Segments.FirstOptional(s => caretPosition >= s.Position && caretPosition <= s.Position + s.Length);
    }

    public void AddSegmentToGroup(Segment segment)
    {
        if (!_error)
        {
            // Once this flag is set it stays set, because every later addition is skipped.
            _error = segment.Position == -1;

            _segments.Add(segment);
        }
    }
}

/*
 * Presents one overload at a time from an InsightInfo's function list, together with its
 * parameters and the parameter at the current index. Index is the shared state: every per-overload
 * property reads the function at that position, and the setter raises change notifications for
 * them. The next and previous commands cycle Index with wraparound. Update swaps in new
 * InsightInfo, resets an out-of-range index and, if needed, jumps to the first overload with
 * enough parameters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalneRa.ProjectSystem;
using Thingie.WPF;

namespace RalneRa.UI.Panes.CodeEditor
{
	public class InsightInfoVM : ChangeNotifierBase
	{
		private int _index;
		private RelayCommand _nextOverloadCommand;
		private RelayCommand _prevOverloadCommand;

		/// <summary>
		/// ElementAt throws when Index is not below the function count, so every caller relies on
		/// Index being kept in range.
		/// </summary>
		private IFunctionInfo GetSelectedFunction() => InsightInfo.Functions.ElementAt(Index);

		public Visibility SelectedIndexControlsVisibility
		{
			get
			{
				if (OverloadsCount <= 1)
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}

		public string SelectedIndexText => $"{Index + 1} of {OverloadsCount}";

		public int OverloadsCount => InsightInfo.Functions.Count();

		public string Name => GetSelectedFunction().Name;

		public string ReturnType => GetSelectedFunction().ReturnTypeName;

		public string Description => GetSelectedFunction().Description;

		public IEnumerable<object> Parameters
		{
			get
			{
				IFunctionInfo function = GetSelectedFunction();
				// Each parameter becomes an anonymous object whose IsCurrent and IsLast flags come
				// from its position i in the list.
				return function.Parameters.Select((p, i) => new
				{
					Name = p.Name,
					Type = p.Type,
					Description = p.Description,
					Optional = p.Optional,
					IsCurrent = i == InsightInfo.CurrentParameterIndex,
					IsLast = (i == function.Parameters.Count - 1)
				});
			}
		}

		public bool ShouldShowParameterInfo => !string.IsNullOrEmpty(SelectedParameter?.Description);

		public IParameterInfo SelectedParameter
		{
			get
			{
				// Yields null when the selected overload has too few parameters, for example
				// current index 2 on a two-parameter overload.
				if (GetSelectedFunction().Parameters.Count > InsightInfo.CurrentParameterIndex)
				{
					return GetSelectedFunction().Parameters.ElementAt(InsightInfo.CurrentParameterIndex);
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Gets the command for switching to the next overload.
		/// </summary>
		public RelayCommand NextOverloadCommand
		{
			get
			{
				return _nextOverloadCommand ?? (
					_nextOverloadCommand = new RelayCommand(
						o =>
						{
							// Wraps to the start: with 3 overloads, index 2 becomes 0.
							Index = (Index + 1) % OverloadsCount;
						},
						c =>
						{
							return OverloadsCount > 1;
						}));
			}
		}

		/// <summary>
		/// Gets the command for switching to the previous overload.
		/// </summary>
		public RelayCommand PrevOverloadCommand
		{
			get
			{
				return _prevOverloadCommand ?? (
					_prevOverloadCommand = new RelayCommand(
						o =>
						{
							// Adding OverloadsCount before the modulo keeps the result
							// non-negative: index 0 with 3 overloads gives (0 - 1 + 3) % 3 = 2.
							Index = (Index - 1 + OverloadsCount) % OverloadsCount;
						},
						c =>
						{
							return OverloadsCount > 1;
						}));
			}
		}
		public int Index
		{
			get => _index;
			set
			{
				_index = value;
				OnPropertyChanged(() => Index);
				OnPropertyChanged(() => Name);
				OnPropertyChanged(() => ReturnType);
				OnPropertyChanged(() => Description);
				OnPropertyChanged(() => Parameters);
				OnPropertyChanged(() => SelectedIndexText);
				OnPropertyChanged(() => SelectedParameter);
				OnPropertyChanged(nameof(ShouldShowParameterInfo));
			}
		}
		public InsightInfo InsightInfo { get; private set; }

		public InsightInfoVM(InsightInfo insightInfo)
		{
			InsightInfo = insightInfo;
		}

		internal void Update(InsightInfo insightInfo)
		{
			InsightInfo = insightInfo;
			// Resetting the index first keeps the SelectedParameter check below from reading past
			// the end of the new function list.
			if (_index >= OverloadsCount)
			{
				_index = 0;
			}
			// Choose a more suitable overload when the parameter index is greater than the param
			// count of the selected overload
			if (SelectedParameter == null)
			{
				// FirstOrDefault gives null when no overload has more parameters than the current
				// index.
				var suitable = InsightInfo.Functions
					.Select((f, i) => new { Idx = i, Include = (f.Parameters.Count > InsightInfo.CurrentParameterIndex) })
					.Where(x => x.Include)
					.FirstOrDefault();
				if (suitable != null)
				{
					Index = suitable.Idx;
				}
				else
				{
					// Index is assigned even when unchanged so that bound properties are notified
					// about the new InsightInfo.
					Index = _index;
				}
			}
			else
			{
				Index = _index;
			}
		}
	}
}

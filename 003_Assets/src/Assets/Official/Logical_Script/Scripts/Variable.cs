using System;
using System.Globalization;
using UnityEngine;

namespace Variable {
	public enum VariableType {
		String,
		Boolean,
		Float,
		Bounds,
		Rect
	}

	public enum VariableCompare {
		Equal,
		NotEqual,
		Greater,
		GreaterOrEqual,
		Less,
		LessOrEqual
	}

	public enum VariableReference {
		Variable,
		Value
	}

	public enum VariableAction {
		Set,
		Addition,
		AdditionTo,
		Division,
		DivisionTo,
		Multiplication,
		MultiplicationTo,
		Substraction,
		SubstractionTo
	}

	/// <summary>
	/// A typed value. Values of another type are cast into it (a float to a string, "1.5" to a float, ...);
	/// a bounds or a rect casts only to a string, and a value with no cast into the type gives the type's empty value.
	/// </summary>
	[Serializable]
	public class VariableContainer {

		/// <summary>
		/// Indexed by (int)VariableType, so this order must match the enum's order.
		/// </summary>
		static readonly Type[] types = { typeof( string ), typeof( bool ), typeof( float ), typeof( Bounds ), typeof( Rect ) };

		[SerializeField]
		VariableType type;
		[SerializeField]
		string stringValue = string.Empty;
		[SerializeField]
		bool booleanValue;
		[SerializeField]
		float floatValue;
		[SerializeField]
		Bounds boundsValue;
		[SerializeField]
		Rect rectValue;

		public VariableType Type {
			get { return type; }
			set { type = value; }
		}

		public object Value {
			get {
				switch ( type ) {
					case VariableType.Boolean: return booleanValue;
					case VariableType.Float: return floatValue;
					case VariableType.Bounds: return boundsValue;
					case VariableType.Rect: return rectValue;
					default: return stringValue;
				}
			}
			set {
				System.Type to = types[(int)type];
				// ChangeType is used when the value is IConvertible and the target is string, bool
				// or float, or when the value already has the target type. Otherwise a String
				// target takes ToString, and any other target gets its default: a Rect set into a
				// Float gives 0. A string that does not parse, such as "abc" into a Float, throws
				// FormatException.
				object v = value is IConvertible && typeof( IConvertible ).IsAssignableFrom( to ) || to.IsInstanceOfType( value ) ? Convert.ChangeType( value, to, CultureInfo.InvariantCulture )
					: type == VariableType.String ? Convert.ToString( value, CultureInfo.InvariantCulture ) : Activator.CreateInstance( to );
				switch ( type ) {
					case VariableType.Boolean: booleanValue = (bool)v; break;
					case VariableType.Float: floatValue = (float)v; break;
					case VariableType.Bounds: boundsValue = (Bounds)v; break;
					case VariableType.Rect: rectValue = (Rect)v; break;
					default: stringValue = (string)v; break;
				}
			}
		}

		/// <summary>
		/// Compares a with b cast to a's type. Ordering needs a string, boolean or float; bounds and rects only compare equal.
		/// </summary>
		public static bool Compare( VariableContainer a, VariableContainer b, VariableCompare compare ) {
			object x = a.Value;
			// b is cast to a's type first, so a Float 2 and a String "2.0" compare equal.
			object y = Cast( b, a.type ).Value;

			if ( compare == VariableCompare.Equal ) {
				return x.Equals( y );
			}
			if ( compare == VariableCompare.NotEqual ) {
				return !x.Equals( y );
			}

			// Bounds and Rect are not IComparable, so every ordering on them returns false.
			// Strings order by String.CompareTo.
			IComparable comparable = x as IComparable;
			if ( comparable == null ) {
				return false;
			}

			int order = comparable.CompareTo( y );
			switch ( compare ) {
				case VariableCompare.Greater: return order > 0;
				case VariableCompare.GreaterOrEqual: return order >= 0;
				case VariableCompare.Less: return order < 0;
				// Covers LessOrEqual.
				default: return order <= 0;
			}
		}

		/// <summary>
		/// Returns a op b in a's type: Set gives b; a string adds by concatenation; a float does all four operations.
		/// The "To" actions are the same operation, the caller passing the target as a.
		/// </summary>
		public static VariableContainer Modify( VariableContainer a, VariableContainer b, VariableAction action ) {
			// Set returns b cast to a's type. Every other action starts from a copy of a, so a
			// Boolean, Bounds or Rect comes back unchanged. A string with any action but an
			// addition also comes back unchanged.
			VariableContainer result = Cast( action == VariableAction.Set ? b : a, a.type );
			if ( action == VariableAction.Set ) {
				return result;
			}

			VariableContainer other = Cast( b, a.type );

			if ( a.type == VariableType.String ) {
				if ( action == VariableAction.Addition || action == VariableAction.AdditionTo ) {
					result.stringValue = a.stringValue + other.stringValue;
				}
			} else if ( a.type == VariableType.Float ) {
				switch ( action ) {
					case VariableAction.Addition:
					case VariableAction.AdditionTo: result.floatValue = a.floatValue + other.floatValue; break;
					case VariableAction.Division:
					// Float division by 0 raises no exception: 1/0 gives Infinity and 0/0 gives
					// NaN.
					case VariableAction.DivisionTo: result.floatValue = a.floatValue / other.floatValue; break;
					case VariableAction.Multiplication:
					case VariableAction.MultiplicationTo: result.floatValue = a.floatValue * other.floatValue; break;
					// Covers Substraction and SubstractionTo.
					default: result.floatValue = a.floatValue - other.floatValue; break;
				}
			}

			return result;
		}

		/// <summary>
		/// Always builds a new container, so neither input is changed by Compare or Modify.
		/// </summary>
		static VariableContainer Cast( VariableContainer container, VariableType type ) {
			VariableContainer result = new VariableContainer();
			result.type = type;
			result.Value = container.Value;
			return result;
		}
	}
}

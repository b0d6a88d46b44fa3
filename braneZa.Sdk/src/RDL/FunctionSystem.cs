using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TorriRa.BusinessLayer.Report;

namespace TorriRa.RDL
{
	/// <summary>
	/// Class that holds a call of a .NET or VB function, such as IIf(a, b, c), Format(x, "N2"),
	/// Math.Abs(x), Now or Code.MyFunction(x). An unqualified name is looked up in
	/// Report.FunctionsMap (the public static members of Microsoft.VisualBasic, System and
	/// VBFunctions); a qualified one in the class it names, where Code is the report's embedded
	/// code. The overload is chosen when the call is built, from the argument count and the
	/// arguments' types, and the argument values are converted to its parameter types when it
	/// is evaluated.
	/// </summary>
	[Serializable]
	public sealed class FunctionSystem : IInternalExpression
	{
		IReportLink _Container;
		Type _Type;
		string _Func;
		IInternalExpression[] _Args;
		bool _HasArgList;
		MemberInfo _Member;
		Expression _parentExpression;

		/// <summary>
		/// args is null for a bare name written without parentheses, such as Now. Throws
		/// NotSupportedException when no member has the name, and ArgumentException when none
		/// takes these arguments.
		/// </summary>
		internal FunctionSystem(IReportLink container, Type type, string func, IInternalExpression[] args)
		{
			_Container = container;
			_Type = type;
			_HasArgList = args != null;
			_Args = args == null ? new IInternalExpression[0] : args;

			List<MemberInfo> candidates = new List<MemberInfo>();
			if (type == null)
			{
				if (Report.FunctionsMap.ContainsKey(func))
					candidates.AddRange(Report.FunctionsMap[func]);
			}
			else
			{
				BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
				// Only the embedded code class has an instance to call instance members on.
				if (IsEmbeddedCode)
					flags |= BindingFlags.Instance;
				candidates.AddRange(type.GetMember(func, MemberTypes.Method | MemberTypes.Property, flags));
			}
			if (candidates.Count == 0)
				throw new NotSupportedException(func);

			_Member = SelectMember(candidates);
			if (_Member == null)
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} does not take {1} argument(s) of these types.", func, _Args.Length));
			_Func = _Member.Name;
		}

		public string Func
		{
			get { return _Func; }
		}

		public IInternalExpression[] Args
		{
			get { return _Args; }
		}

		public TypeCode TypeCode()
		{
			return Type.GetTypeCode(ReturnType);
		}

		public bool IsConstant()
		{
			return false;
		}

		public int PriorityCode
		{
			get
			{
				return 0;
			}
		}

		public Expression ParentExpression
		{
			set
			{
				if (this._parentExpression != value)
					this._parentExpression = value;
				foreach (IInternalExpression arg in _Args)
					arg.ParentExpression = value;
			}
			get
			{
				return this._parentExpression;
			}
		}

		public string WriteSource()
		{
			string source = _Type == null ? _Func : SourceTypeName(_Type, OwnerReport) + "." + _Func;
			if (!_HasArgList)
				return source;
			string[] args = new string[_Args.Length];
			for (int i = 0; i < _Args.Length; i++)
				args[i] = _Args[i].WriteSource();
			return source + "(" + string.Join(", ", args) + ")";
		}

		public object Evaluate()
		{
			object target = null;
			if (IsEmbeddedCode && OwnerReport != null)
				target = OwnerReport.EmbeddedCodeInstance;
			try
			{
				if (_Member is PropertyInfo)
					return ((PropertyInfo) _Member).GetValue(target, null);
				MethodInfo method = (MethodInfo) _Member;
				object[] values = new object[_Args.Length];
				for (int i = 0; i < _Args.Length; i++)
					values[i] = _Args[i].Evaluate();
				return method.Invoke(method.IsStatic ? null : target, BuildArguments(method.GetParameters(), values));
			}
			catch (TargetInvocationException e)
			{
				throw e.InnerException;
			}
		}

		public string EvaluateString()
		{
			return Convert.ToString(this.Evaluate());
		}

		public double EvaluateDouble()
		{
			return RDLUtil.ConvertToDouble(this.Evaluate());
		}

		public decimal EvaluateDecimal()
		{
			return RDLUtil.ConvertToDecimal(this.Evaluate());
		}

		public DateTime EvaluateDateTime()
		{
			return RDLUtil.ConvertToDateTime(this.Evaluate());
		}

		public bool EvaluateBoolean()
		{
			return RDLUtil.ConvertToBoolean(this.Evaluate());
		}

		/// <summary>
		/// The name a class is written under: Code for the embedded code, the short name when that
		/// finds the same class again, otherwise the full name.
		/// </summary>
		internal static string SourceTypeName(Type type, Report report)
		{
			if (report != null && type == report.EmbeddedCodeType)
				return "Code";
			if (RDLUtil.MatchClass(type.Name) == type)
				return type.Name;
			return type.FullName;
		}

		private Report OwnerReport
		{
			get
			{
				if (_Container != null && _Container.OwnerReport != null)
					return _Container.OwnerReport;
				return _parentExpression == null ? null : _parentExpression.OwnerReport;
			}
		}

		private bool IsEmbeddedCode
		{
			get { return _Type != null && OwnerReport != null && _Type == OwnerReport.EmbeddedCodeType; }
		}

		private Type ReturnType
		{
			get
			{
				if (_Member is PropertyInfo)
					return ((PropertyInfo) _Member).PropertyType;
				return ((MethodInfo) _Member).ReturnType;
			}
		}

		/// <summary>
		/// The member whose parameters fit the arguments best; the first one wins a tie, so VB's
		/// functions are preferred to System's. Null when none takes this many arguments.
		/// </summary>
		private MemberInfo SelectMember(List<MemberInfo> candidates)
		{
			MemberInfo best = null;
			int bestScore = -1;
			foreach (MemberInfo member in candidates)
			{
				int score = -1;
				if (member is PropertyInfo)
				{
					if (_Args.Length == 0 && ((PropertyInfo) member).GetIndexParameters().Length == 0)
						score = 0;
				}
				else if (member is MethodInfo && !((MethodInfo) member).ContainsGenericParameters)
					score = Score(((MethodInfo) member).GetParameters());
				if (score > bestScore)
				{
					best = member;
					bestScore = score;
				}
			}
			return best;
		}

		private int Score(ParameterInfo[] parameters)
		{
			bool paramArray = IsParamArray(parameters);
			int fixedCount = paramArray ? parameters.Length - 1 : parameters.Length;
			int required = 0;
			for (int i = 0; i < fixedCount; i++)
				if (!parameters[i].IsOptional)
					required++;
			if (_Args.Length < required || (!paramArray && _Args.Length > fixedCount))
				return -1;

			int score = 0;
			for (int i = 0; i < _Args.Length; i++)
			{
				Type parameterType = i < fixedCount ? parameters[i].ParameterType : parameters[fixedCount].ParameterType.GetElementType();
				if (parameterType.IsByRef)
					parameterType = parameterType.GetElementType();
				TypeCode argType = _Args[i].TypeCode();
				TypeCode parameterTypeCode = Type.GetTypeCode(parameterType);
				if (parameterType == typeof(object) || argType == System.TypeCode.Object)
					score += 1;
				else if (argType == parameterTypeCode)
					score += 3;
				else if (IsNumeric(argType) && IsNumeric(parameterTypeCode))
					score += 2;
				else if (parameterTypeCode == System.TypeCode.Object && !parameterType.IsAssignableFrom(typeof(string)))
					return -1;
			}
			return score;
		}

		private static bool IsParamArray(ParameterInfo[] parameters)
		{
			return parameters.Length > 0 &&
				parameters[parameters.Length - 1].IsDefined(typeof(ParamArrayAttribute), false);
		}

		private static bool IsNumeric(TypeCode typeCode)
		{
			return typeCode >= System.TypeCode.SByte && typeCode <= System.TypeCode.Decimal;
		}

		/// <summary>
		/// Converts the values to the parameter types, fills omitted optional parameters with their
		/// defaults and gathers the rest of the values into a ParamArray.
		/// </summary>
		private static object[] BuildArguments(ParameterInfo[] parameters, object[] values)
		{
			bool paramArray = IsParamArray(parameters);
			int fixedCount = paramArray ? parameters.Length - 1 : parameters.Length;
			object[] arguments = new object[parameters.Length];
			for (int i = 0; i < fixedCount; i++)
			{
				if (i < values.Length)
					arguments[i] = ConvertArgument(values[i], parameters[i].ParameterType);
				else
					arguments[i] = parameters[i].DefaultValue is DBNull ? Type.Missing : parameters[i].DefaultValue;
			}
			if (paramArray)
			{
				Type elementType = parameters[fixedCount].ParameterType.GetElementType();
				Array rest = Array.CreateInstance(elementType, Math.Max(0, values.Length - fixedCount));
				for (int i = fixedCount; i < values.Length; i++)
					rest.SetValue(ConvertArgument(values[i], elementType), i - fixedCount);
				arguments[fixedCount] = rest;
			}
			return arguments;
		}

		private static object ConvertArgument(object value, Type type)
		{
			if (type.IsByRef)
				type = type.GetElementType();
			if (value is DBNull)
				value = null;
			if (type == typeof(object))
				return value;
			if (value == null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			Type underlying = Nullable.GetUnderlyingType(type);
			if (underlying != null)
				type = underlying;
			if (type.IsEnum)
			{
				if (value is string)
					return Enum.Parse(type, (string) value, true);
				return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.CurrentCulture));
			}
			if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
				return Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
			return value;
		}
	}
}

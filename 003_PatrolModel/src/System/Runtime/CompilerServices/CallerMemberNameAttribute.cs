namespace System.Runtime.CompilerServices {
  [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
  internal sealed class CallerMemberNameAttribute : Attribute {
    public CallerMemberNameAttribute() { }
  }
}

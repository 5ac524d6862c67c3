/*
 * Kinds of traced events for objects, methods and members.
 */
namespace Shared.Tracing {
	public enum MemberOperation {
		ObjectCreate,
		ObjectDestroy,
		MethodEntry,
		MethodSubpoint,
		MethodExit,
		MethodAccess,
		MemberCreate,
		MemberDestroy,
		MemberGet,
		MemberSet
	}
}

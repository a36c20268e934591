/*
 * Three task states in declaration order: Pending is 0, Running is 1 and Done is 2.
 */
namespace App.Claims
{
    internal enum TaskState
    {
        Pending,
        Running,
        Done,
    }
}

namespace Lorrerex.eSolution.ePayroll.BO
{
    public enum ReturnCode
    {
        Success = 0,
        Exception = -1
    }
}

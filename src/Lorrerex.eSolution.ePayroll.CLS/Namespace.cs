// The DAL's files name this namespace; the types they take from it are the
// business objects of Lorrerex.eSolution.ePayroll.BO, which serve both.
namespace Lorrerex.eSolution.ePayroll.CLS
{
}

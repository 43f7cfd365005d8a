/*
 * Declares a public class whose two public methods have empty bodies.
 */
namespace RalneRa
{


    public class Well_Hello_There
    {
    public void _0_YouSnoopArround()
    {

    }

    public void _1_ILikeYou()
    {
    }

}
}

/*
 * Declares four lightning bolt animation modes: None, Random, Loop and PingPong.
 */
namespace DigitalRuby.LightningBolt
{
    public enum LightningBoltAnimationMode
    {
        None,
        Random,
        Loop,
        PingPong
 }
}

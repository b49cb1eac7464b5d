// Stand-in for DigitalRuby's SoundManager library: the scripts only import the namespace
// (using DigitalRuby.SoundManagerNamespace;) and call nothing in it, so it is declared empty.
namespace DigitalRuby.SoundManagerNamespace
{
}

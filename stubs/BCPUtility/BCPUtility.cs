// Stand-in for the BCPUtility library: the scripts only import the namespace (using BCPUtility;)
// and call nothing in it, so it is declared empty.
namespace BCPUtility
{
}

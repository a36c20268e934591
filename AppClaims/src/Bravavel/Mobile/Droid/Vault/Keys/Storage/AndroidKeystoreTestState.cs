/*
 * Outcome of a keystore check, where the zero default is Untested.
 */
namespace Bravavel.Mobile.Droid.Vault.Keys.Storage
{
  internal enum AndroidKeystoreTestState
  {
    Untested = 0,
    Pass = 1,
    Fail = 2,
  }
}

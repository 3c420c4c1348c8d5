/*
 * Contract for an API result that reports its Status.
 */
namespace Com.Google.Android.Gms.Common.Api {
  public interface Result {
    Status getStatus();
  }
}

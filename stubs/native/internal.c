/* Stand-in for the iOS SDKs behind DllImport("__Internal") (the Brirevio bridge, DataEye's DCAgent
   and DCVirtualCurrency): each function writes its name and arguments to standard output. */
#include <stdio.h>

#define CALL(...) do { printf(__VA_ARGS__); fflush(stdout); } while (0)

void initSDK(void) { CALL("initSDK\n"); }
void setListener(const char *objectname) { CALL("setListener %s\n", objectname); }
void login(void) { CALL("login\n"); }
void logout(void) { CALL("logout\n"); }
void reportRole(void) { CALL("reportRole\n"); }
void show_InsVideo(void) { CALL("show_InsVideo\n"); }
void show_Video(int num) { CALL("show_Video %d\n", num); }
void app_Evaluation(void) { CALL("app_Evaluation\n"); }
void closeSwitch(void) { CALL("closeSwitch\n"); }
void share(void) { CALL("share\n"); }
void initDataEye(const char *appid, const char *channelId) { CALL("initDataEye %s %s\n", appid, channelId); }
void payment(const char *orderId, const char *iapId, double currencyAmount, const char *currencyType, const char *paymentType)
{
    CALL("payment %s %s %g %s %s\n", orderId, iapId, currencyAmount, currencyType, paymentType);
}

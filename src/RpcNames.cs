public class RpcNames {

    // Constants for function names for remote procedure calls (RPC)
    public static string PlayerAllowedRpc = "RPC_PlayerAllowed";
    public static string PlayerDeniedRpc = "RPC_PlayerDenied";
}

/*
 * Maps license status codes to the message text shown to the user, through one shared instance
 * that is built on first access to Instance. The constructor fills the table once. GetErrorMsg
 * looks up a code and falls back to a generic message when the code has no entry or its text is
 * empty.
 */
using System.Collections.Generic;

namespace RealSpace3D_DNA_Status_Codes
{
    public class ErrorMsg
    {
        /// <summary>
        /// Keyed by the status enum; any code that is not added in the constructor gets the generic
        /// fallback text from GetErrorMsg.
        /// </summary>
        Dictionary<vsSTATUS_DNA, string> errorMsg;
        private static ErrorMsg _instance = null;

        /// <summary>
        /// Protected, so outside code reaches the table only through Instance; the constructor runs
        /// once per instance and does all of the filling.
        /// </summary>
        protected ErrorMsg()
        {
            errorMsg = new Dictionary<vsSTATUS_DNA, string>();
            // Dictionary.Add throws ArgumentException on a repeated key, so each code must appear
            // only once; a repeat would make the constructor, and therefore the first Instance
            // access, throw.
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INTERNAL_ERROR, "License error: Internal...Most likely bad file open. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_LOADDLL_ERROR, "License error: Failed to load dll. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INCORRECT_MD5_HASH, "License error: Incorrect MD5 Hash. Please contact support@audio-vendor.example and report this error.");
            // This entry carries an outcome rather than a plain failure: the text says the current
            // re-activation went through and earlier activations were disabled.
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_ACTIVATIONS_EXCEEDED, "License error: The number of permitted activations was exceeded. The current re-activation was allowed. All previous activations have been disabled and will need to be re-activated.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_DNA_DISABLE, "License error: The licnese is disabled. Please contact support@audio-vendor.example and report this error.");
            // The only entry labelled as a warning rather than an error; callers that show the
            // text cannot otherwise tell the two kinds apart.
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_VALIDATION_WARNING, "License warning: A validation limit has been reached.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_NO_CONNECTION, "License error: No connection to server (no internet, or a persoanl firewall, or a router, or a proxy server may cause this.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_CONNECTION_LOST, "License error: Connection with server lost.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_LOCKOUT, "License error: Lockout in effect - server refused communication. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INVALID_CDM, "License error: The CDM was not created. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INVALID_PRODUCT_KEY, "License error: The product has an invalid key. Please contact support@audio-vendor.example and report this error.");
            // Here the user is asked to check their input instead of contacting support, so this
            // text should stay in step with wherever the activation code is entered.
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INVALID_ACTIVATION_CODE, "License error: The activation code entered is invalid. Please check your entry.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INVALID_PASSWORD, "License error: Internal...Please contact support@audio-vendor.example and report the password is invalid.");
            // This entry and the next point the user to the editor's Help menu path for managing
            // the license, so both texts must change if that menu path changes.
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED, "License error: The product has not been activated. Please activate the product. Sorry you will not hear 3D Audio. See the Unity Help menu /RealSpace3D/Manage License.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_REACTIVATION_EXPECTED, "License error: The product has been deactivated. Please activate the product. Sorry you will not hear 3D Audio. See the Unity Help menu /RealSpace3D/Manage License.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_BANNED_ACTIVATION_CODE, "License error: The activation code has been banned at the server. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_NO_EMAIL_PROVIDED, "License error: Internal - No email provided. You should not have received this error. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INVALID_BUILD_NO, "License error: Internal - Invalid build number. You should not have received this error. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_EVAL_CODE_ALREADY_SENT, "License error: An evaluation code has already been sent.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_EVAL_CODE_UNAVAILABLE, "License error: No evaluation codes are available for this product. You should not have received this error. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_CDM_HAS_EXPIRED, "License error: The CDM activation code has expired. You may renew your account or purchase an account to obtain an activation code.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_CODE_HAS_EXPIRED, "License error: Your activation code has expired. You may renew your account or purchase an account to obtain an activation code.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_INVALID_NEW_PASSWORD, "License error: Internal - Invalid new password. You should not have received this error. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_CDM_WRITE_PROTECTED, "License error: The CDM was written to a folder that does not have write permissions. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_ACTIVATION_EXPECTED_MU, "License error: Internal - Activation MU expected. You should not have received this error. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_REACTIVATION_EXPECTED_MU, "License error: Re-activation expected. Please re-activate the key or contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_ACTIVATIONS_EXCEEDED_MU, "License error: Internal - Activations exceeded MU. You should not have received this error. Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_CANCELLED_BY_USER, "License error: WTF!? How did you even get this!? Please contact support@audio-vendor.example and report this error.");
            errorMsg.Add(vsSTATUS_DNA.kSTATUS_OPERATION_FAILED, "License error: Operation failed with the server. Please try again. If problem persists contact support@audio-vendor.example and report this error.");
        }

        /// <summary>
        /// The first access builds the instance and its whole table; every later access returns
        /// that same object.
        /// </summary>
        public static ErrorMsg Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ErrorMsg();
                return _instance;
            }
        }

        /// <summary>
        /// Any code passed in, including an enum value cast from an integer with no named member,
        /// yields a string and never null.
        /// </summary>
        public string GetErrorMsg(vsSTATUS_DNA nCode)
        {
            string sMsg;
            // TryGetValue fails for codes that have no entry, and an entry whose text is empty is
            // treated the same way, so both fall through to the generic message.
            if (errorMsg.TryGetValue(nCode, out sMsg) && sMsg != "")
                return sMsg;

            // The fallback text does not include the code that was looked up, so callers that need
            // the number must log it themselves.
            return "An undefined error has occured. Please contact support@audio-vendor.example and report this error";
        }
    }
}

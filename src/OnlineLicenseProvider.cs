/*
 * Logs in, logs out and switches online licenses on top of the native wrapper's results, and turns
 * wrapper failures into SDLicenseException. Login first starts a background logout of any other
 * account still logged in on this machine. It then stores the credentials on the license and calls
 * the wrapper. On a network error it asks the backup server before falling back to the last used
 * local license. Successful server replies refresh the local license through UpdateLicense and
 * save the credentials to LoginUserOptions.Current. Switched reuses the protected Login when the
 * wrapper reports that the user is not logged in.
 */
using System;
using System.Threading.Tasks;

namespace SnapDevelop.LicenseServices
{
    internal class OnlineLicenseProvider : LicenseProviderBase
    {
        /// <summary>
        /// Seeds _license with an inactive Community-edition OnlineLicense for the given product.
        /// </summary>
        public OnlineLicenseProvider(IProductVersion product) : base(product)
        {
            _license = new OnlineLicense { IsActived = false, Product = product, ProductEdition = ProductEdition.Community };
        }

        /// <summary>
        /// SaveLoginUserOptions writes this value, so the saved options always name the online
        /// license type.
        /// </summary>
        protected override LicenseType LicenseType => LicenseType.OnlineLicense;

        public override ILicenseProvider Login(string user, string pwd)
        {
            // ResetLicense runs before every public login attempt, ahead of the non-trial
            // protected Login. Any SDLicenseException reaches the caller unchanged.
            ResetLicense();
            try
            {
                return Login(user, pwd, false);
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }

        public override void Logout()
        {
            try
            {
                // A public logout always takes the non-trial path.
                Logout(false);
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }
        public override void Switched(string user, string pwd)
        {
            try
            {
                // A public switch passes isTrial false, so the extra trial Switch inside the
                // UserNotLogined branch is not taken from here.
                Switched(user, pwd, false);
            }
            catch (SDLicenseException)
            {
                throw;
            }
        }

        /// <summary>
        /// Shared by the public Login and the UserNotLogined path of Switched. It returns only on
        /// success or AlreadyLogined and throws in every other case.
        /// </summary>
        protected ILicenseProvider Login(string user, string pwd, bool isTrial)
        {
            // This starts a task that nobody awaits, so the previous account's logout may still be
            // running while this login calls the server.
            LogoutLastLoginLicense(user);//强制注销上次登陆的授权

            // These are stored before the server call, so they remain on the license even when the
            // login throws.
            _license.User = user;
            _license.Password = pwd;

            var result = PBLienseWrapper.Login(user, pwd, isTrial);
            // A local error means there is no server reply to read. Only HttpError gets a second
            // chance through the backup server.
            if (result.Error != LicenseLocalError.Success)
            {
                if (result.Error == LicenseLocalError.HttpError)
                {
                    //判断是否在线授权服务器上的合法账户
                    var bkResult = PBLienseWrapper.OnlineCheckUserByBackupServer(user, pwd, isTrial);
                    // Falls back to local data when the backup server is also unreachable, or when
                    // it confirms the account. Any other backup result throws the original local
                    // error with IsUserLogin true.
                    if (bkResult.Error == LicenseLocalError.HttpError || (bkResult.Error == LicenseLocalError.Success && bkResult.SrvError.ErrorCode == LicenseServerError.Success))
                    {
                        // The method throws even when a last used license is found. The exception
                        // carries that license with IsUserLogin and IsLicenseLogin true and
                        // LocalError HttpError, so callers must read these flags to treat it as an
                        // offline login.
                        var provider = LastUsedLicense(user);//从网络上登陆不上来，只能从本地授权登陆
                        if (provider != null)
                        {
                            throw new SDLicenseException
                            {
                                User = user,
                                IsUserLogin = true,
                                IsLicenseLogin = true,
                                License = provider.License,
                                IsServerError = false,
                                LocalError = (int)result.Error,
                            };
                        }
                        // No local license can be used, so both login flags are false and
                        // LocalError is HttpError.
                        throw new SDLicenseException
                        {
                            User = user,
                            IsUserLogin = false,
                            IsLicenseLogin = false,
                            IsServerError = false,
                            LocalError = (int)LicenseLocalError.HttpError,
                        };

                    }
                    else
                    {
                        throw new SDLicenseException
                        {
                            User = user,
                            IsUserLogin = true,
                            IsLicenseLogin = false,
                            IsServerError = false,
                            LocalError = (int)result.Error,
                        };
                    }

                }
                else
                {
                    //发生异常，返回错误信息
                    throw new SDLicenseException
                    {
                        User = user,
                        IsUserLogin = false,
                        IsServerError = false,
                        LocalError = (int)result.Error,
                    };
                }
            }
            else if (result.SrvError.ErrorCode == LicenseServerError.AlreadyLogined)
            {
                //设备登陆了2次会出现这个情况 
                SaveLoginUserOptions(user, pwd); /*先保存默认的登陆选项*/
                // The options are saved before GetLicenseInfo and Verify, so they persist even if
                // Verify throws. This branch returns whatever Verify returns.
                GetLicenseInfo(user); //更新下本地授权授信

                try
                {
                    return Verify(user, pwd);

                }
                catch (SDLicenseException)
                {
                    throw;
                }

            }
            else if (result.SrvError.ErrorCode == LicenseServerError.AccountInvalid)
            {
                //账户不存在
                throw new SDLicenseException
                {
                    User = user,
                    IsUserLogin = false,
                    IsLicenseLogin = false,
                    IsServerError = true,
                    ServerError = (int)result.SrvError.ErrorCode,
                    ErrorMessage = result.SrvError.ErrorMessage,
                };
            }
            else if (result.SrvError.ErrorCode == LicenseServerError.Success)
            {
                //用户登陆成功 
                SaveLoginUserOptions(user, pwd);
                // ok false means the server accepted the login but the local license could not be
                // refreshed; provider is still read for its License.
                var (ok, provider) = UpdateLicense(user);
                // Throws LoginOtherPlace with the refreshed provider's license attached, so
                // provider must be non-null here even when ok is false.
                if (!ok)
                {
                    //可能被另外一个终端登陆了 在线授权 导致的。
                    throw new SDLicenseException
                    {
                        User = user,
                        IsUserLogin = true,
                        IsLicenseLogin = false,
                        License = provider.License,
                        IsServerError = true,
                        ServerError = (int)LicenseServerError.LoginOtherPlace,
                        ErrorMessage = "License is logined in other place",
                    };
                }
                // The success path returns the provider from UpdateLicense, not this instance.
                return provider;//允许 添加硬件成功也登陆成功
            }
            else if (result.SrvError.ErrorCode == LicenseServerError.ParamentInvalid)
            {
                // Like AccountInvalid, this is reported with both login flags false, but the
                // current License is attached.
                throw new SDLicenseException
                {
                    User = user,
                    IsUserLogin = false,
                    IsLicenseLogin = false,
                    License = License,
                    IsServerError = true,
                    ServerError = (int)result.SrvError.ErrorCode,
                    ErrorMessage = result.SrvError.ErrorMessage,
                };
            }
            else
            {
                // Any other server code, for example LicenseExpired, still saves the entered
                // options. Only PasswordIncorent is left unsaved, so a rejected password is not
                // remembered.
                if (result.SrvError.ErrorCode != LicenseServerError.PasswordIncorent)
                {
                    SaveLoginUserOptions(user, pwd); //除密码错误 保持默认的登陆选项
                }

                // The server code and message are copied from the reply, and IsUserLogin is true.
                throw new SDLicenseException
                {
                    User = user,
                    IsUserLogin = true,
                    IsLicenseLogin = false,
                    License = License,
                    IsServerError = true,
                    ServerError = (int)result.SrvError.ErrorCode,
                    ErrorMessage = result.SrvError.ErrorMessage,

                };

            }
        }
        /// <summary>
        /// Calls the server only when the current license is an active OnlineLicense, using the
        /// user and password stored on it. An inactive license returns without any call, and so
        /// does a license that is not an OnlineLicense.
        /// </summary>
        protected void Logout(bool isTrial)
        {
            var online = this.License as OnlineLicense;
            if (online == null)
                return;//理论上不可能发生

            if (online.IsActived)
            {
                var result = PBLienseWrapper.Logout(online.User, online.Password, isTrial);
                // A local failure and a server rejection both throw with IsUserLogin false and the
                // still-active license attached.
                if (result.Error != LicenseLocalError.Success)
                {
                    throw new SDLicenseException
                    {
                        User = online.User,
                        IsUserLogin = false,
                        IsLicenseLogin = online.IsActived,
                        License = online,
                        IsServerError = false,
                        LocalError = (int)result.Error,
                    };
                }
                else if (result.SrvError.ErrorCode != LicenseServerError.Success)
                {
                    throw new SDLicenseException
                    {
                        User = online.User,
                        IsUserLogin = false,
                        IsLicenseLogin = online.IsActived,
                        License = online,
                        IsServerError = true,
                        ServerError = (int)result.SrvError.ErrorCode,
                        ErrorMessage = result.SrvError.ErrorMessage,
                    };
                }
                else
                {
                    var (ok, provider) = UpdateLicense(online.User);//刷新，设为未登陆状态
                    // A false ok still throws, even though the server-side logout has already
                    // succeeded.
                    if (!ok)
                    {
                        //可能被另外一个终端登陆了 在线授权 导致的。
                        throw new SDLicenseException
                        {
                            User = online.User,
                            IsUserLogin = true,
                            IsLicenseLogin = false,
                            License = provider.License,
                            IsServerError = true,
                            ServerError = (int)LicenseServerError.LoginOtherPlace,
                            ErrorMessage = "Logout successed, but update local license failed",
                        };
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Switches the license on the server. UserNotLogined leads to a login. AlreadyLogined
        /// leads to Verify and then saving the options. Success leads to UpdateLicense and then
        /// saving the options. Every other result throws.
        /// </summary>
        protected void Switched(string user, string pwd, bool isTrial)
        {
            // Set before the call, so the license keeps the new credentials even when the switch
            // fails.
            _license.User = user;
            _license.Password = pwd;

            var result = PBLienseWrapper.Switch(user, pwd, isTrial);
            if (result.Error != LicenseLocalError.Success)
            {
                // UserNotLogined is the only local error this method recovers from.
                if (result.Error == LicenseLocalError.UserNotLogined)
                {
                    var license = Login(user, pwd, isTrial);//没登陆先登陆再 切换

                    // The extra Switch runs only when a trial switch was asked for and the login
                    // produced a license other than the online trial. With isTrial false it is
                    // skipped whatever the type.
                    if ((!(license.License.LicenseType == LicenseType.OnlineTrialLicense)) && isTrial)
                    {
                        license.Switch();
                    }
                    // The Login result is discarded; this method signals success by returning
                    // normally.
                    return;
                }
                throw new SDLicenseException
                {
                    User = user,
                    IsUserLogin = true,
                    IsLicenseLogin = false,
                    License = License,
                    IsServerError = false,
                    LocalError = (int)result.Error,

                };

            }
            else if (result.SrvError.ErrorCode == LicenseServerError.AlreadyLogined)
            {
                //已经授权成功 重新获取一下授权

                try
                {
                    // Verify runs before the save, so a failing Verify leaves the stored options
                    // unchanged.
                    Verify(user, pwd);
                    SaveLoginUserOptions(user, pwd);
                }
                catch (SDLicenseException)
                {
                    throw;
                }
            }
            else if (result.SrvError.ErrorCode == LicenseServerError.Success)
            {
                var (ok, provider) = UpdateLicense(user);
                // The same LoginOtherPlace rule as in Login applies, and provider must be
                // non-null.
                if (!ok)
                {
                    //可能被另外一个终端登陆了 在线授权 导致的。
                    throw new SDLicenseException
                    {
                        User = user,
                        IsUserLogin = true,
                        IsLicenseLogin = false,
                        License = provider.License,
                        IsServerError = true,
                        ServerError = (int)LicenseServerError.LoginOtherPlace,
                        ErrorMessage = "License is logined in other place",
                    };
                }

                SaveLoginUserOptions(user, pwd);//切换成功保存当前登陆选项

            }
            else
            {
                //被服务器拒绝了。
                throw new SDLicenseException
                {
                    User = user,
                    IsUserLogin = true,
                    IsLicenseLogin = false,
                    License = License,
                    IsServerError = true,
                    ServerError = (int)result.SrvError.ErrorCode,
                    ErrorMessage = result.SrvError.ErrorMessage,

                };
            }
        }

        /// <summary>
        /// Writes to the shared LoginUserOptions.Current and saves at once, so the latest call
        /// decides the stored account, password and type.
        /// </summary>
        private void SaveLoginUserOptions(string user, string pwd)
        {
            LoginUserOptions.Current.UserAccount = user;
            LoginUserOptions.Current.Password = pwd;
            LoginUserOptions.Current.LicenseType = LicenseType;
            LoginUserOptions.Current.Save();
        }
        private void LogoutLastLoginLicense(string currentUser)
        {
            // The whole body runs on the thread pool. No result or exception from it reaches
            // Login.
            Task.Run(() =>
            {
                var productInfo = PBLienseWrapper.GetProductInfo();

                // Returns early when a license exists but no online account is recorded for it.
                if (productInfo.IsLicenseExist && string.IsNullOrWhiteSpace(productInfo.OnlineUserAccount))
                {
                    return;
                }

                var user = productInfo.OnlineUserAccount;

                // A previous account equal to the one logging in, ignoring case, is left logged
                // in.
                if (user.Equals(currentUser, StringComparison.OrdinalIgnoreCase))
                {
                    return;//同一账户？自动登陆时这个现象才存在
                }

                // Without license data for the previous account there is nothing to log out.
                var (_, licInfos) = PBLienseWrapper.GetLicenseInfo(user);
                if (licInfos == null)
                {
                    return;
                }

                // LoginState 1 on either the official or the trial online license counts as logged
                // in.
                var hasLoginedLicense = (licInfos.HasOnlineLicense && licInfos.OnlineOfficalLicense.LoginState == 1) || (licInfos.HasOnlineTrialLicense && licInfos.OnlineTrialLicense.LoginState == 1);
                if (hasLoginedLicense)
                {
                    // The official license is preferred: isTrial is false when it is logged in,
                    // and true only when just the trial is. For example, official state 0 and
                    // trial state 1 give isTrial true and the trial's password.
                    var isTrial = !(licInfos.HasOnlineLicense && licInfos.OnlineOfficalLicense.LoginState == 1);

                    var userPwd = isTrial ? licInfos.OnlineTrialLicense.UserPassword : licInfos.OnlineOfficalLicense.UserPassword;

                    // Without a stored password, no logout is attempted.
                    if (!string.IsNullOrWhiteSpace(userPwd))
                    {
                        try
                        {
                            // The wrapper's result is not read, and an SDLicenseException is
                            // swallowed, so the background task ends quietly.
                            PBLienseWrapper.Logout(user, userPwd, isTrial);
                        }
                        catch (SDLicenseException)
                        {
                        }
                    }
                }
                return;
            });
        }
    }
}

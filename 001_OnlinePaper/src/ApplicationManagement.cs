using System;
using System.Runtime.InteropServices;
using Quabenor.DesktopSDK.PenComm.Interop;
using System.ComponentModel;
using System.Collections.Generic;

namespace Quabenor.DesktopSDK.PenComm
{
    /// <summary>
    /// Wrappers over PenAPI: each response goes through SmartpenExceptions.HandleResponse, and a
    /// Win32Exception is rethrown as SdkAPIException carrying the native call's name.
    /// </summary>
    public class ApplicationManagement
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationManagement()
        {
        }

        /// <summary>
        /// Register an application with the PenComm interface.
        /// </summary>
        /// <param name="regAppInfo">Structure with registered appliation information</param>
        /// <returns>Application Handle</returns>
        public AppHandle RegisterApp(RegAppInfo regAppInfo)
        {
            try
            {
                // Starts at zero; the native call writes the new handle into it by ref.
                AppHandle appHandle = AppHandle.Zero();

                SmartpenExceptions.HandleResponse(PenAPI.pcRegisterApp(ref appHandle, regAppInfo));

                return appHandle;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcRegisterApp", e);
            }
        }

        /// <summary>
        /// This method unregisters a application that has already been registered using the
        /// RegisterApp api
        /// </summary>
        /// <param name="appHandle">Application Handle</param>
        /// <returns>If the method is successful, result is true; otherwise, result is false.</returns>
        public bool UnRegisterApp(AppHandle appHandle)
        {
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcUnRegisterApp(appHandle));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcUnRegisterApp", e);
            }
        }
        
        /// <summary>
        /// Keeps the delegate from RegisterDataCallback reachable from this object. The native side
        /// holds only a function pointer, so without this reference the GC could collect the
        /// delegate while the service may still call it.
        /// </summary>
        private PenAPI.DataCallback dataCallback;

        #region per-app methods
        /// <summary>
        /// This method sets the list of pen types for which pen service should automatically install pen.
        /// </summary>
        /// <param name="appHandle">application handle</param>
        /// <param name="penTypes">penTypes is a comma separated list of pen types.</param>
        public AppHandle SetAutoStartPens(AppHandle appHandle, string penTypes)
        {
            try
            {
                SmartpenExceptions.HandleResponse(PenAPI.pcSetAutoStartPens(appHandle, penTypes));
                // Hands back the same handle it was given; no new handle is requested from the
                // service.
                return appHandle;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcSetAutoStartPens", e);
            }

        }

        /// <summary>
        /// Gets a structure containing registered application information.
        /// </summary>
        /// <param name="appHandle">Application Handle</param>
        /// <returns>
        /// structure containing registered application information.
        /// </returns>
        public RegAppInfo GetRegisteredApp(AppHandle appHandle)
        {
            try
            {
                // The native call fills this instance in place, and it is returned once
                // HandleResponse has run.
                RegAppInfo regAppInfo = new RegAppInfo();

                SmartpenExceptions.HandleResponse(PenAPI.pcGetRegisteredApp(appHandle, regAppInfo));

                return regAppInfo;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcGetRegisteredApp", e);
            }
        }

        /// <summary>
        /// Sets the registration information for the specified application with the PenComm interface.
        /// </summary>
        /// <param name="appHandle">Application Handle</param>
        /// <param name="regAppInfo">structure with registered appliation information</param>
        /// <returns>
        /// If the method is successful, the result is true; otherwise, the result is false.
        /// </returns>
        public bool SetRegisteredApp(AppHandle appHandle, RegAppInfo regAppInfo)
        {
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcSetRegisteredApp(appHandle, regAppInfo));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcSetRegisteredApp", e);
            }
        }

        /// <summary>
        /// Private callback for client applications to get app list.
        /// </summary>
        /// <param name="appHandle">application handle</param>
        /// <param name="regAppInfo">registered app info</param>
        /// <param name="userData">user data</param>
        /// <returns>0 to stop listing registered apps, 1 to continue listing</returns>
        
        int RegAppCallback(AppHandle appHandle,
                               RegAppInfo regAppInfo,
                               IntPtr userData)
        {
            // Retrieve list from user data
            GCHandle handle = GCHandle.FromIntPtr(userData);
            // userData must be the GCHandle from GetRegisteredAppList; with any other user data
            // this cast fails.
            List<RegAppInfoItem> regAppList = (List<RegAppInfoItem>)handle.Target;

            // Add reg app to list
            RegAppInfoItem item = new RegAppInfoItem(appHandle,regAppInfo);
            // Called once per registered app, so the list keeps the order in which the service
            // reports them.
            regAppList.Add(item);

            // Continue listing
            return 0;
        }

        /// <summary>
        /// Gets the array of registered Apps.
        /// </summary>
        /// <returns>List of registered apps</returns>
        public List<RegAppInfoItem> GetRegisteredAppList()
        {
            try
            {
                List<RegAppInfoItem> regAppList = new List<RegAppInfoItem>();

                // The handle keeps the list reachable and turns it into an IntPtr that can pass
                // through native code and back to RegAppCallback.
                GCHandle handle = GCHandle.Alloc(regAppList);
                try
                {
                    // The handle is freed as soon as this call returns, so the callback must not
                    // be invoked after that.
                    SmartpenExceptions.HandleResponse(PenAPI.pcListRegisteredApps(RegAppCallback,
                                                                    GCHandle.ToIntPtr(handle)));
                }
                finally
                {
                    // In finally so that a throw from HandleResponse still frees the handle; the
                    // list stays alive through the local variable.
                    handle.Free();
                }

                return regAppList;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcListRegisteredApps", e);
            }
        }

        /// <summary>
        /// This method registers a user defined callback which will be invoked when the Control Service receives data from any pen that is paired with the computer.
        /// This method can be used by client applications that don’t require the overhead of developing a Penlet.
        /// </summary>
        /// <param name="appHandle">application handle</param>
        /// <param name="dataCallback">The callback, which Quabenor service invokes to send the pen data to the client app.</param>
        /// <param name="userData">User data, which Quabenor service will send back to the client app as it is in the Callback.</param>
        public bool RegisterDataCallback(AppHandle appHandle,
                                     PenAPI.DataCallback dataCallback,
                                     Object userData)
        {
            try
            {
                // The service passes this IntPtr back on each DataCallback. It is not freed here,
                // so userData stays reachable after the method returns.
                GCHandle handle = GCHandle.Alloc(userData);
                this.dataCallback = dataCallback;   // held by the native library
                return SmartpenExceptions.HandleResponse(PenAPI.pcRegisterDataCallback(appHandle,dataCallback,GCHandle.ToIntPtr(handle)));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcRegisterDataCallback", e);
            }
        }
        #endregion

        #region per-package methods

        public PackageHandle RegisterPackage(RegPackageInfo regPackageInfo)
        {
            try
            {
                // Starts at zero; the native call writes the new package handle into it by ref.
                PackageHandle packageHandle = PackageHandle.Zero();

                SmartpenExceptions.HandleResponse(PenAPI.pcRegisterPenlet(ref packageHandle, regPackageInfo));

                return packageHandle;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcRegisterPenlet", e);
            }
        }

        public bool UnRegisterPackage(PackageHandle packageHandle)
        {
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcUnRegisterPenlet(packageHandle));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcRegisterPenlet", e);
            }
        }


        public RegPackageInfo GetRegisteredPackage(PackageHandle packageHandle)
        {
            try
            {
                RegPackageInfo regPackageInfo = new RegPackageInfo();

                SmartpenExceptions.HandleResponse(PenAPI.pcGetRegisteredPenlet(packageHandle, regPackageInfo));

                return regPackageInfo;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcGetRegisteredPenlet", e);
            }
        }

        /// <summary>
        /// Private callback for client applications to get package list.
        /// </summary>
        /// <param name="packageHandle">package handle</param>
        /// <param name="regPackageInfo">package info</param>
        /// <param name="userData">user data</param>
        private int RegPackageCallback(PackageHandle packageHandle,
                        RegPackageInfo regPackageInfo,
                        IntPtr userData)
        {
            // Retrieve list from user data
            GCHandle handle = GCHandle.FromIntPtr(userData);
            // userData must be the GCHandle from GetRegisteredPackageList; with any other user
            // data this cast fails.
            List<RegPackageInfoItem> regPackageList = (List<RegPackageInfoItem>)handle.Target;

            // Add reg package to list
            RegPackageInfoItem item = new RegPackageInfoItem(packageHandle, regPackageInfo);
            // Called once per package, so the list keeps the order in which the service reports
            // them.
            regPackageList.Add(item);

            // Continue listing
            return 0; 
        }

        public List<RegPackageInfoItem> GetRegisteredPackageList(AppHandle appHandle, PenId penId)
        {
            try
            {
                List<RegPackageInfoItem> regPackageList = new List<RegPackageInfoItem>();

                // Same pattern as the app list: the handle carries the list through native code to
                // RegPackageCallback.
                GCHandle handle = GCHandle.Alloc(regPackageList);
                try
                {
                    SmartpenExceptions.HandleResponse(PenAPI.pcListRegisteredPenlets(appHandle,
                                                                   penId,
                                                                   RegPackageCallback,
                                                                   GCHandle.ToIntPtr(handle)));
                }
                finally
                {
                    // Freed even when HandleResponse throws; the callback must not run after this.
                    handle.Free();
                }

                return regPackageList;
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcListRegisteredPenlets", e);
            }
        }
        #endregion

        /// <summary>
        /// This method changes the autolaunch settings for Pen SDK.
        /// When enabled, the service will detect any connected Ls smartpens, download the pen type's embedded 
        /// contents (widgets/penlets), if needed, and launch the pen's life cycle 
        /// </summary>
        /// <param name="autoLaunch">true to enable autolaunch, false to disable it.</param>
        public bool SetAutoLaunch(bool autoLaunch)
        {
            try
            {
                return SmartpenExceptions.HandleResponse(PenAPI.pcSetAutoLaunch(autoLaunch));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcUnRegisterApp", e);
            }
        }

        /// <summary>
        /// This method retrieves the current autolaunch settings for Pen SDK. 
        /// When enabled, the service will detect any connected Ls smartpens and automatically launch the necessary
        /// widget or penlets.
        /// </summary>
        /// <param name="autoLaunch">true if autolaunch is on, false otherwise.</param>
        public bool GetAutoLaunch(out bool autoLaunch)
        {
            try
            {
                // An out parameter must be assigned before it is passed by ref; true remains if
                // the native call does not write it.
                autoLaunch = true;
                return SmartpenExceptions.HandleResponse(PenAPI.pcGetAutoLaunch(ref autoLaunch));
            }
            catch (Win32Exception e)
            {
                throw new SmartpenExceptions.SdkAPIException("pcUnRegisterApp", e);
            }
        }


        /// <summary>
        /// Item containing both an app handle and an associated RegAppInfo
        /// </summary>
        public class RegAppInfoItem
        {
            private AppHandle appHandle;
            private RegAppInfo regAppInfo;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="appHandle">app handle</param>
            /// <param name="regAppInfo">info for registered app</param>
            public RegAppInfoItem(AppHandle appHandle, RegAppInfo regAppInfo)
            {
                this.appHandle = appHandle;
                this.regAppInfo = regAppInfo;
            }

            /// <summary>
            /// App Handle member
            /// </summary>
            public AppHandle Handle
            {
                get
                {
                    return appHandle;
                }
                set
                {
                    appHandle = value;
                }
            }

            public RegAppInfo AppInfo
            {
                get
                {
                    return regAppInfo;
                }
                set
                {
                    regAppInfo = value;
                }
            }
        }

        /// <summary>
        /// Item containing both a package handle and an associated RegPackageInfo
        /// </summary>
        public class RegPackageInfoItem
        {
            private PackageHandle packageHandle;
            private RegPackageInfo regPackageInfo;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="packageHandle">package handle</param>
            /// <param name="regPackageInfo">info for registered package</param>
            public RegPackageInfoItem(PackageHandle packageHandle, RegPackageInfo regPackageInfo)
            {
                this.packageHandle = packageHandle;
                this.regPackageInfo = regPackageInfo;
            }

            /// <summary>
            /// Package Handle member
            /// </summary>
            public PackageHandle Handle
            {
                get
                {
                    return packageHandle;
                }
                set
                {
                    packageHandle = value;
                }
            }

            public RegPackageInfo PackageInfo
            {
                get
                {
                    return regPackageInfo;
                }
                set
                {
                    regPackageInfo = value;
                }
            }
        }

    }
}

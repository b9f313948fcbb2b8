/*
 * Runs a wave simulation in unmanaged float memory and feeds it to a WPF pixel shader as a
 * displacement texture. A 10 ms DispatcherTimer advances the simulation through Propagate.
 * Propagate computes each row in parallel and then swaps the two state buffers. On every
 * CompositionTarget.Rendering frame, the state is mapped into an output buffer and wrapped as a
 * Gray32Float bitmap on sampler 1. ApplyBrush stamps a disc of values into the newest state to
 * start ripples. The three native buffers live until Dispose, which unhooks both callbacks before
 * freeing them.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Microsoft.Win32;
using Zenmetra.Utility;
using Resources2;
using Startup;

namespace Diffusion
{
    /// <summary>
    /// The static constructor resolves the shader path and registers the properties that the
    /// instance constructor reads. The Input sampler is index 0 and the displacement map is index
    /// 1.
    /// </summary>
    internal class DiffusionEffect : ShaderEffect
    {
        /// <summary>
        /// Null or empty when the registry value is absent, which sends the data directory to the
        /// configured data root instead.
        /// </summary>
        private static object _installPath;
        private static object _dataDirectory;
        /// <summary>
        /// Resolved once per process; every instance loads its PixelShader from this same file.
        /// </summary>
        private static object _shaderPath;
        private static readonly object InputProperty;
        /// <summary>
        /// Registered with constant callback 0, so its value reaches shader constant register 0;
        /// PixelHeightProperty uses register 1.
        /// </summary>
        private static readonly object PixelWidthProperty;
        private static readonly object PixelHeightProperty;
        /// <summary>
        /// Sampler index 1; replaced with a new ImageBrush on every rendered frame.
        /// </summary>
        private static readonly object DisplacementMapProperty;

        [MethodImpl(MethodImplOptions.NoInlining)] static DiffusionEffect() {
            {
                TriggerRefresh();
            }
            {
                // The empty-string default makes a missing value read as empty, which the
                // null-or-empty check below handles.
                _installPath = 
                    ReadRegistryValue(LookupString(21268), 
                                   LookupString(21340), "");
            }
            {
                // ToString is called only after the null check, so a null registry result takes
                // the fallback branch instead of throwing.
                if (_installPath == null || IsNullOrEmptyString(_installPath.ToString()))
                {
                    _dataDirectory = GetDataRootPath();
                }
                else
                {
                    _dataDirectory = CombinePath(_installPath.ToString(), LookupString(21374));
                }

                _shaderPath = CombinePath(_dataDirectory, 
                                   LookupString(29082));
            }
            {
                InputProperty = RegisterSamplerProperty(LookupString(29116), 
                                   ToType(typeof(DiffusionEffect).TypeHandle), 0);
            }
            {
                // Defaults to 0 until the instance constructor sets it to 1/(Height-1); the
                // constant callback copies each change into register 1.
                PixelHeightProperty = RegisterDependencyProperty(LookupString(29138), 
                                   ToType(typeof(float).TypeHandle), 
                                   ToType(typeof(DiffusionEffect).TypeHandle), 
                                   new UIPropertyMetadata(0f, 
                                       (PropertyChangedCallback)CreateConstantCallback(1)));
            }
            {
                PixelWidthProperty = RegisterDependencyProperty(LookupString(29130), 
                                   ToType(typeof(float).TypeHandle), 
                                   ToType(typeof(DiffusionEffect).TypeHandle), 
                                   new UIPropertyMetadata(0f, 
                                       (PropertyChangedCallback)CreateConstantCallback(0)));
            }
            {
                DisplacementMapProperty = RegisterSamplerProperty(LookupString(29146), 
                                   ToType(typeof(DiffusionEffect).TypeHandle), 1);
            }
        }

        private object _timer;
        /// <summary>
        /// Size in bytes, not floats: width*height cells of 4 bytes each. For example, 100x50 gives
        /// 20000 bytes, or 5000 floats. It is used for allocation, zeroing and the bitmap size.
        /// </summary>
        private readonly int _bufferSize;
        public readonly int Width;
        public readonly int Height;
        /// <summary>
        /// Holds Width*Height floats in the display range 0 to 1. ConvertRow rewrites it whole each
        /// frame before it is wrapped as a bitmap, so it is never zeroed.
        /// </summary>
        unsafe private float* _outputBuffer;
        /// <summary>
        /// Newest simulation state after each swap; PropagateRow reads neighbours from it, and
        /// ApplyBrush writes into it.
        /// </summary>
        unsafe private float* _previousBuffer;
        /// <summary>
        /// Holds the state one step older than _previousBuffer; PropagateRow reads each cell's old
        /// value here and overwrites it in place with the next state.
        /// </summary>
        unsafe private float* _currentBuffer;

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")] 
        unsafe private static extern void CopyMemory(void* destination, 
                                         void* source, int length);
        /// <summary>
        /// Sets length bytes one at a time. With value 0 over the whole buffer, every float cell
        /// becomes 0.0f, because an all-zero bit pattern is positive zero in IEEE 754.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] unsafe private static void FillMemory(void* target, byte value, int length)
        {
            byte* current;
            {
                current = (byte*)target;
            }
            {
                int i = 0;
                while (i < length)
                {
                    {
                        *current = value;
                    }
                    current++;
                    i++;
                }
            }
        }
        /// <summary>
        /// Radius in cells of the disc stamped by ApplyBrush; the constructor sets it to 5.
        /// </summary>
        private int _brushRadius;
        /// <summary>
        /// Multiplier on the brush weight; it is negative, so the brush center becomes -1 and its
        /// rim approaches 0.
        /// </summary>
        private float _brushStrength;
        private bool _isDisposed;

        public bool IsDisposed
        {
            [MethodImpl(MethodImplOptions.NoInlining)] 
            get {
                return _isDisposed;
            }
            [MethodImpl(MethodImplOptions.NoInlining)] 
            private set {
                _isDisposed = value;
            }
        }

        /// <summary>
        /// Order matters here. Buffers are allocated and zeroed before the timer starts, and Width
        /// and Height are set before the pixel-size constants that divide by them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] unsafe public DiffusionEffect(int width, int height)
        {
            {
                TriggerRefresh();
            }
            {
                _bufferSize = width * height * 4;
            }
            {
                _outputBuffer = (float*)AllocateBuffer(_bufferSize).ToPointer();
            }
            {
                _previousBuffer = (float*)AllocateBuffer(_bufferSize).ToPointer();
                // Zeroing both state buffers gives a flat surface; PropagateRow reads from both,
                // so uninitialized memory would inject noise.
                FillMemory(_previousBuffer, 0, _bufferSize);
            }
            {
                _currentBuffer = (float*)AllocateBuffer(_bufferSize).ToPointer();
                FillMemory(_currentBuffer, 0, _bufferSize);
            }
            {
                Width = width;
                Height = height;
            }
            {
                PixelShader shader;
                {
                    shader = new PixelShader();
                }
                {
                    SetShaderUri(shader, new Uri((string)_shaderPath));
                }
                {
                    SetPixelShader(this, shader);
                }
            }
            {
                // Pushes the current default values of every registered property into the shader,
                // so it has inputs before the first frame.
                UpdateShaderValue(this, InputProperty);
                UpdateShaderValue(this, PixelWidthProperty);
                UpdateShaderValue(this, PixelHeightProperty);
                UpdateShaderValue(this, DisplacementMapProperty);
            }
            {
                // CompositionTarget.Rendering is a static event; the handler keeps this instance
                // reachable until ReleaseBuffers removes it.
                AddRenderingHandler(new EventHandler(OnRendering));
            }
            {
                _timer = new DispatcherTimer();
            }
            {
                {
                    // Distance between neighbouring texels in texture coordinates; for example,
                    // Width 101 gives 1/100 = 0.01.
                    SetDependencyValue(this, PixelWidthProperty, 
                        (1f / (Width - 1f)));
                }
                {
                    SetDependencyValue(this, PixelHeightProperty, 
                        (1f / (Height - 1f)));
                }
            }
            {
                // Ticks run on the dispatcher thread, like the rendering handler, so stepping and
                // converting never overlap.
                SetTimerInterval(_timer, 
                    MillisecondsToTimeSpan(10d));
                StartTimer(_timer);
            }
            {
                // Attaching the handler after Start still catches every tick, because ticks are
                // queued to the dispatcher and cannot run until this constructor returns.
                AddTimerTick(_timer, new EventHandler(OnTimerTick));
            }
            {
                _brushRadius = 5;
                _brushStrength = -1f;
            }
            {
                // A step on all-zero buffers still yields zeros, so this call only swaps the
                // buffers.
                Propagate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] unsafe private void Propagate()
        {
            {
                // Rows run in parallel. Each row writes only its own cells of _currentBuffer and
                // reads only _previousBuffer plus those same cells, so rows do not interfere.
                Parallel.For(0, Height, PropagateRow);
            }
            {
                // The swap makes the state just computed the newest (_previousBuffer) and turns
                // the prior newest into the older buffer for the next step.
                float* previous = _previousBuffer;
                _previousBuffer = _currentBuffer;
                _currentBuffer = previous;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] unsafe private void UpdateDisplacementMap()
        {
            {
                Parallel.For(0, Height, ConvertRow);
            }
            {
                // Stride is Width*4 bytes, one float per Gray32Float pixel, and _bufferSize equals
                // stride*Height. Setting the property to a new brush each frame lets the
                // registered sampler pass the fresh map to the shader.
                SetDependencyValue(this, DisplacementMapProperty, new ImageBrush(
                                   (ImageSource)CreateBitmap(Width, Height, 
                                       96, 96, GetPixelFormat(), null, new 
                                           IntPtr(_outputBuffer), _bufferSize, Width * 4
                                       ))
                                );
            }
        }

        /// <summary>
        /// Clamps coordinates to the grid, so out-of-range neighbours read the nearest edge cell.
        /// For example, x=-1 reads column 0 and x=Width reads column Width-1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        unsafe private float ReadCell(float* buffer, int x, int y) {
            if (x < 0)
            {
                x = 0;
            }
            else
            {
                if (x > Width - 1)
                {
                    x = Width - 1;
                }
            }
            if (y < 0)
            {
                y = 0;
            }
            else
            {
                if (y > Height - 1)
                {
                    y = Height - 1;
                }
            }
            // Row-major layout: cell (x, y) is at index y*Width+x.
            return buffer[y * Width + x];
        }

        /// <summary>
        /// Uses the same clamping as ReadCell, so writes past an edge land on the edge cell instead
        /// of outside the buffer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        unsafe private void WriteCell(float* buffer, int x, int y, float value) {
            if (x < 0)
            {
                x = 0;
            }
            else
            {
                if (x > Width - 1)
                {
                    x = Width - 1;
                }
            }
            if (y < 0)
            {
                y = 0;
            }
            else
            {
                if (y > Height - 1)
                {
                    y = Height - 1;
                }
            }
            buffer[y * Width + x] = value;
        }

        /// <summary>
        /// x and y are fractions of the grid size; for example, Width 101 and x 0.5 give centerX
        /// 50. The stamped values replace what was there rather than adding to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] unsafe public void ApplyBrush(
                         float x, float y)
        {
            int centerX = (int)(x * (Width - 1));
            int centerY = (int)(y * (Height - 1));
            {
                int row = centerY - _brushRadius;
                while (row <= centerY + _brushRadius)
                {
                    {
                        int column = centerX - _brushRadius;
                        while (column <= centerX + _brushRadius)
                        {
                            float dx = column - centerX;
                            float dy = row - centerY;
                            // Falls from 1 at the center to 0 at distance _brushRadius. With
                            // radius 5, offset (3,3) gives 1-18/25 = 0.28 and a written value of
                            // -0.28.
                            float weight = (float)(1f - (dx * dx + dy * dy) / 
                                                  (_brushRadius * _brushRadius));
                            // Skips the disc edge and everything outside it; for example, offset
                            // (3,4) has weight 0 and offset (5,1) is negative.
                            if (weight > 0f && weight <= 1f)
                            {
                                // Writes into the newest state, so the next Propagate spreads the
                                // disturbance outward.
                                WriteCell(_previousBuffer, column, row, weight * _brushStrength);
                            }
                            column++;
                        }
                    }
                    row++;
                }
            }
        }

        /// <summary>
        /// Stops the timer and removes the rendering handler before freeing, so neither callback
        /// reads a buffer after it is released.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] 
        protected unsafe void ReleaseBuffers() {
            IsDisposed = true;
            ((DispatcherTimer)_timer).Stop();
            CompositionTarget.Rendering -= OnRendering;
            if (IsNonZeroHandle(new IntPtr(_currentBuffer), IntPtr.Zero))
            {
                FreeBuffer(new IntPtr(_currentBuffer));
            }
            if (IsNonZeroHandle(new IntPtr(_previousBuffer), IntPtr.Zero))
            {
                FreeBuffer(new IntPtr(_previousBuffer));
            }
            if (IsNonZeroHandle(new IntPtr(_outputBuffer), IntPtr.Zero))
            {
                FreeBuffer(new IntPtr(_outputBuffer));
            }
        }

        /// <summary>
        /// Later calls see IsDisposed and do nothing, so the buffers are released only once through
        /// this path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void Dispose()
        {
            if (!IsDisposed)
            {
                ReleaseBuffers();
                SuppressFinalization(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void OnRendering(
                         object sender, EventArgs e)
        {
            // Runs once per composited frame, so the shown map refreshes at frame rate while the
            // simulation steps at the timer's pace.
            UpdateDisplacementMap();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private void OnTimerTick(
                         object sender, EventArgs e)
        {
            Propagate();
        }

        /// <summary>
        /// Each new cell value is half the sum of its four clamped neighbours in the newest state,
        /// minus the cell's older value, then damped and clamped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] unsafe private void PropagateRow(
                         int row)
        {
            {
                int index = row * Width;
                int x = 0;
                while (x < Width)
                {
                    float value = ReadCell(_previousBuffer, x, row - 1) 
                                        + ReadCell(_previousBuffer, 
                                            x, row + 1) + ReadCell(
                                            _previousBuffer, x - 1, row) 
                                        + ReadCell(_previousBuffer, 
                                            x + 1, row);
                    // For example, four neighbours of 1 with an older value of 0 give 4/2 - 0 = 2.
                    value = value / 2f - _currentBuffer[index];
                    {
                        // Removes 1/128 of the value each step so ripples die out; for example, 2
                        // becomes 1.984375.
                        value -= value / 128f;
                        // Clamps to [-2, 2], the range that ConvertRow maps onto 0..1.
                        if (value > 2f)
                        {
                            value = 2f;
                        }
                        else
                        {
                            if (value < -2f)
                            {
                                value = -2f;
                            }
                        }
                        _currentBuffer[index] = value;
                    }
                    x++;
                    index++;
                }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)] unsafe private void ConvertRow(
                         int row)
        {
            {
                int index = row * Width;
                int x = 0;
                while (x < Width)
                {
                    // Maps -2 to 0, 0 to 0.5 and 2 to 1, so a flat surface shows as mid-grey.
                    _outputBuffer[index] = (_currentBuffer[index] + 2f) / 4f;
                    x++;
                    index++;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void TriggerRefresh() {
            // Called first in both the static and the instance constructor.
            Initializer.Warmup();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static IntPtr AllocateBuffer(int size) {
            // AllocHGlobal does not zero memory, which is why the state buffers go through
            // FillMemory after allocation.
            return Marshal.AllocHGlobal(size);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static void SetShaderUri(
                                 object shader, object uri)
        {
            ((PixelShader)shader).UriSource = (Uri)uri;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static void SetPixelShader(
                                 object effect, object shader)
        {
            ((DiffusionEffect)effect).PixelShader = (PixelShader)shader;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void SetDependencyValue(object target, object property, object value) {
            ((DependencyObject)target).SetValue(
                                  (DependencyProperty)property, value);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void UpdateShaderValue(object effect, object property) {
            ((DiffusionEffect)effect).UpdateShaderValue(
                              (DependencyProperty)property);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void AddRenderingHandler(object handler) {
            CompositionTarget.Rendering += (EventHandler)handler;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static TimeSpan MillisecondsToTimeSpan(double milliseconds) {
            return TimeSpan.FromMilliseconds(milliseconds);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void SetTimerInterval(object timer, TimeSpan interval) {
            ((DispatcherTimer)timer).Interval = interval;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void AddTimerTick(object timer, 
                              object handler) {
            ((DispatcherTimer)timer).Tick += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void StartTimer(object timer) {
            ((DispatcherTimer)timer).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static PixelFormat 
                                   GetPixelFormat() {
            // One 32-bit float per pixel, matching the float cells of the buffers.
            return PixelFormats.Gray32Float;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object CreateBitmap(int pixelWidth, int pixelHeight, 
                               double dpiX, double dpiY, PixelFormat format, object palette, 
                               IntPtr buffer, int bufferSize, int stride) {
            return BitmapSource.Create(pixelWidth, pixelHeight, dpiX, dpiY, format, (BitmapPalette)palette, buffer, bufferSize, stride);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void SuppressFinalization(object target) {
            GC.SuppressFinalize(target);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static bool IsNonZeroHandle(IntPtr handle, 
                                  IntPtr zero) {
            return handle != zero;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static void FreeBuffer(IntPtr buffer) {
            Marshal.FreeHGlobal(buffer);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] internal static object LookupString(
                                 int id)
        {
            // Resolves a numeric id to a string from the program's resource table.
            return ResourceLookup.GetString2(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object ReadRegistryValue(object keyName, 
                              object valueName, object defaultValue) {
            // Through the program's registry wrapper: an unreadable key name reads as absent.
            return global::App.Dashboard.MainWindowViewModel.ReadRegistryValue(keyName, valueName, defaultValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static bool IsNullOrEmptyString(object value) {
            // The cast throws for a non-null object that is not a string.
            return string.IsNullOrEmpty((string)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object CombinePath(object first, object second) {
            return System.IO.Path.Combine((string)first, (string)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object GetDataRootPath() {
            // Used as the data directory when the registry gives no install path.
            return SysConfig.DataRootPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static Type ToType(RuntimeTypeHandle handle) {
            return Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object RegisterSamplerProperty(object name, 
                                   Type ownerType, int samplerIndex) {
            // Registers a Brush property bound to the given sampler register of the shader.
            return ShaderEffect.RegisterPixelShaderSamplerProperty((string)name, 
                ownerType, samplerIndex);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object CreateConstantCallback(int register) {
            // The returned callback copies the property value into the given float constant
            // register whenever it changes.
            return ShaderEffect.PixelShaderConstantCallback(register);
        }

        [MethodImpl(MethodImplOptions.NoInlining)] 
        internal static object RegisterDependencyProperty(object name, 
                                   Type propertyType, Type ownerType, object metadata) {
            return DependencyProperty.Register((string)name, propertyType, ownerType, (PropertyMetadata)metadata);
        }
    }
}

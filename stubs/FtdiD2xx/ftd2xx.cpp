// Stand-in for FTDI's D2XX driver (libftd2xx.so) with one USB serial adapter plugged in. The
// adapter's cable leads to a monitor: the bytes written go to a TCP stand-in monitor on
// 127.0.0.1 at the port of FTDI_MONITOR_PORT (default 4568), and its answers are queued as
// received characters. The adapter's serial number is FTDI_SERIAL (default FT1X7X01). As D2XX
// does, FT_SetEventNotification's event is set when characters arrive; the event is a Mono
// wait handle, set through Mono's own SetEvent.
#include <arpa/inet.h>
#include <dlfcn.h>
#include <netinet/in.h>
#include <netinet/tcp.h>
#include <sys/socket.h>
#include <unistd.h>
#include <chrono>
#include <condition_variable>
#include <cstdlib>
#include <cstring>
#include <deque>
#include <mutex>
#include <string>
#include <thread>

typedef unsigned int DWORD;
typedef void *FT_HANDLE;
enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR };

struct Adapter
{
    int sock = -1;
    DWORD read_timeout = 0;
    DWORD event_mask = 0;
    void *event = nullptr;
    std::deque<unsigned char> rx;
    std::mutex lock;
    std::condition_variable arrived;
    std::thread reader;
};

static Adapter *g_open = nullptr;

static std::string serial_number()
{
    const char *s = getenv("FTDI_SERIAL");
    return s && *s ? s : "FT1X7X01";
}

// Sets a Mono wait handle the way SetEvent sets a Windows event.
static void set_event(void *handle)
{
    typedef void *(*fn0)();
    static fn0 root_domain = (fn0)dlsym(RTLD_DEFAULT, "mono_get_root_domain");
    static fn0 corlib = (fn0)dlsym(RTLD_DEFAULT, "mono_get_corlib");
    static auto attach = (void *(*)(void *))dlsym(RTLD_DEFAULT, "mono_thread_attach");
    static auto class_from_name = (void *(*)(void *, const char *, const char *))dlsym(RTLD_DEFAULT, "mono_class_from_name");
    static auto method_from_name = (void *(*)(void *, const char *, int))dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    static auto invoke = (void *(*)(void *, void *, void **, void **))dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    if (!root_domain || !corlib || !attach || !class_from_name || !method_from_name || !invoke)
        return;
    // The reader thread stays attached until the adapter closes (see read_monitor).
    attach(root_domain());
    void *klass = class_from_name(corlib(), "System.Threading", "NativeEventCalls");
    void *method = klass ? method_from_name(klass, "SetEvent_internal", 1) : nullptr;
    if (method)
    {
        void *args[1] = { &handle };
        void *exc = nullptr;
        invoke(method, nullptr, args, &exc);
    }
}

static void detach_thread()
{
    static auto current = (void *(*)())dlsym(RTLD_DEFAULT, "mono_thread_current");
    static auto detach = (void (*)(void *))dlsym(RTLD_DEFAULT, "mono_thread_detach");
    static auto attached = (void *(*)())dlsym(RTLD_DEFAULT, "mono_domain_get");
    if (current && detach && attached && attached())
        detach(current());
}

static void read_monitor(Adapter *a)
{
    // Once attached (see set_event), the thread receives in Mono's GC-safe state: an attached thread
    // that blocks in native code otherwise holds up every stop-the-world collection until data arrives.
    static auto attached = (void *(*)())dlsym(RTLD_DEFAULT, "mono_domain_get");
    static auto enter = (void *(*)(void **))dlsym(RTLD_DEFAULT, "mono_threads_enter_gc_safe_region_unbalanced");
    static auto leave = (void (*)(void *, void **))dlsym(RTLD_DEFAULT, "mono_threads_exit_gc_safe_region_unbalanced");
    unsigned char buf[4096];
    for (;;)
    {
        void *stackdata;
        void *cookie = attached && enter && leave && attached() ? enter(&stackdata) : nullptr;
        ssize_t n = recv(a->sock, buf, sizeof(buf), 0);
        if (cookie)
            leave(cookie, &stackdata);
        if (n <= 0)
            break;
        void *event = nullptr;
        {
            std::lock_guard<std::mutex> g(a->lock);
            a->rx.insert(a->rx.end(), buf, buf + n);
            if (a->event_mask & 1)
                event = a->event;
        }
        a->arrived.notify_all();
        if (event)
            set_event(event);
    }
    detach_thread();
}

static int open_adapter(FT_HANDLE *handle)
{
    if (g_open)
        return FT_DEVICE_NOT_OPENED;
    const char *p = getenv("FTDI_MONITOR_PORT");
    sockaddr_in addr = {};
    addr.sin_family = AF_INET;
    addr.sin_port = htons(p && *p ? atoi(p) : 4568);
    addr.sin_addr.s_addr = htonl(INADDR_LOOPBACK);
    int sock = socket(AF_INET, SOCK_STREAM, 0);
    if (connect(sock, (sockaddr *)&addr, sizeof(addr)) != 0)
    {
        close(sock);
        return FT_DEVICE_NOT_OPENED;
    }
    int one = 1;
    setsockopt(sock, IPPROTO_TCP, TCP_NODELAY, &one, sizeof(one));
    Adapter *a = new Adapter();
    a->sock = sock;
    a->reader = std::thread(read_monitor, a);
    g_open = a;
    *handle = a;
    return FT_OK;
}

#define ADAPTER(h) Adapter *a = (Adapter *)(h); if (!a || a != g_open) return FT_INVALID_HANDLE

extern "C" {

int FT_CreateDeviceInfoList(DWORD *num)
{
    *num = 1;
    return FT_OK;
}

int FT_GetDeviceInfoDetail(DWORD index, DWORD *flags, DWORD *type, DWORD *id, DWORD *locid, char *serial, char *description, FT_HANDLE *handle)
{
    if (index != 0)
        return FT_DEVICE_NOT_FOUND;
    *flags = g_open ? 1 : 0;
    *type = 6; // FT2232H
    *id = 0x04036010;
    *locid = 0x11;
    strncpy(serial, serial_number().c_str(), 15);
    strncpy(description, "Dual RS232-HS A", 63);
    *handle = g_open;
    return FT_OK;
}

int FT_Open(int index, FT_HANDLE *handle)
{
    return index == 0 ? open_adapter(handle) : FT_DEVICE_NOT_FOUND;
}

// flags 1: arg is the serial number.
int FT_OpenEx(const char *arg, DWORD flags, FT_HANDLE *handle)
{
    if (flags != 1 || !arg || serial_number() != arg)
        return FT_DEVICE_NOT_FOUND;
    return open_adapter(handle);
}

int FT_Close(FT_HANDLE handle)
{
    ADAPTER(handle);
    g_open = nullptr;
    shutdown(a->sock, SHUT_RDWR);
    a->reader.join();
    close(a->sock);
    delete a;
    return FT_OK;
}

int FT_SetBaudRate(FT_HANDLE handle, DWORD baud)
{
    ADAPTER(handle);
    return baud > 0 && baud <= 12000000 ? FT_OK : 7; // FT_INVALID_BAUD_RATE
}

int FT_SetDataCharacteristics(FT_HANDLE handle, unsigned char bits, unsigned char stop, unsigned char parity)
{
    ADAPTER(handle);
    return FT_OK;
}

int FT_SetFlowControl(FT_HANDLE handle, unsigned short flow, unsigned char xon, unsigned char xoff)
{
    ADAPTER(handle);
    return FT_OK;
}

int FT_SetTimeouts(FT_HANDLE handle, DWORD read_timeout, DWORD write_timeout)
{
    ADAPTER(handle);
    a->read_timeout = read_timeout;
    return FT_OK;
}

int FT_SetEventNotification(FT_HANDLE handle, DWORD mask, void *event)
{
    ADAPTER(handle);
    bool pending;
    {
        std::lock_guard<std::mutex> g(a->lock);
        a->event_mask = mask;
        a->event = event;
        pending = !a->rx.empty();
    }
    if (pending && (mask & 1) && event)
        set_event(event);
    return FT_OK;
}

// mask 1 purges the receive queue; the transmit queue is always empty here.
int FT_Purge(FT_HANDLE handle, DWORD mask)
{
    ADAPTER(handle);
    std::lock_guard<std::mutex> g(a->lock);
    if (mask & 1)
        a->rx.clear();
    return FT_OK;
}

int FT_GetQueueStatus(FT_HANDLE handle, DWORD *rx)
{
    ADAPTER(handle);
    std::lock_guard<std::mutex> g(a->lock);
    *rx = (DWORD)a->rx.size();
    return FT_OK;
}

// Waits up to the read timeout for the bytes asked for, then returns what has arrived.
int FT_Read(FT_HANDLE handle, unsigned char *buffer, DWORD length, DWORD *returned)
{
    ADAPTER(handle);
    std::unique_lock<std::mutex> g(a->lock);
    a->arrived.wait_for(g, std::chrono::milliseconds(a->read_timeout), [&] { return a->rx.size() >= length; });
    DWORD n = 0;
    while (n < length && !a->rx.empty())
    {
        buffer[n++] = a->rx.front();
        a->rx.pop_front();
    }
    *returned = n;
    return FT_OK;
}

int FT_Write(FT_HANDLE handle, const unsigned char *buffer, DWORD length, DWORD *written)
{
    ADAPTER(handle);
    ssize_t n = send(a->sock, buffer, length, MSG_NOSIGNAL);
    if (n < 0)
        return FT_IO_ERROR;
    *written = (DWORD)n;
    return FT_OK;
}

}

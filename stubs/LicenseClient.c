/*
 * Stand-in for the native licensing library, which is the maker's and talks to a licence server;
 * neither can be had here. It exports the entry points that PBLienseWrapperX64 declares and keeps
 * its state in memory for the life of the process. Its licence server always refuses, so no
 * license is ever stored and no account is ever logged in.
 */
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <ctype.h>

/* The buffer that PBLienseWrapper passes holds 10240 characters. */
#define BUFFER_SIZE 10240

/* LicenseLocalError */
#define SUCCESS 0
#define BUFFER_TOO_SMALL 110
#define NOT_INITIALIZED 112
#define INVALID_RESULT 114
#define USER_NOT_LOGINED 115

/* LicenseServerError */
#define PARAMENT_INVALID 1001
#define ACCOUNT_INVALID 1002
#define VALID_LICENSE_NOT_FOUND 1009

struct product
{
    char *info;
    int has_flags;
    int remember_me;
    int auto_login;
    int auto_logout;
    struct product *next;
};

static struct product *products;
static struct product *current;

static int answer(char *buffer, const char *text)
{
    if (strlen(text) >= BUFFER_SIZE)
    {
        return BUFFER_TOO_SMALL;
    }
    strcpy(buffer, text);
    return SUCCESS;
}

/* The value of "key" in a flat JSON object as Newtonsoft writes it, or NULL; the caller frees it. */
static char *json_value(const char *json, const char *key)
{
    char pattern[64];
    snprintf(pattern, sizeof(pattern), "\"%s\":", key);
    const char *start = json ? strstr(json, pattern) : NULL;
    if (start == NULL || strncmp(start + strlen(pattern), "null", 4) == 0)
    {
        return NULL;
    }
    start += strlen(pattern);
    char *value = malloc(strlen(start) + 1);
    char *out = value;
    if (*start == '"')
    {
        for (start++; *start != '\0' && *start != '"'; start++)
        {
            if (*start == '\\' && start[1] != '\0')
            {
                start++;
            }
            *out++ = *start;
        }
    }
    else
    {
        while (*start != '\0' && *start != ',' && *start != '}')
        {
            *out++ = *start++;
        }
    }
    *out = '\0';
    return value;
}

static int json_bool(const char *json, const char *key)
{
    char *value = json_value(json, key);
    int result = value != NULL && strcmp(value, "true") == 0;
    free(value);
    return result;
}

static int is_blank(const char *text)
{
    for (; text != NULL && *text != '\0'; text++)
    {
        if (!isspace((unsigned char)*text))
        {
            return 0;
        }
    }
    return 1;
}

static int is_email(const char *text)
{
    const char *at = strchr(text, '@');
    return at != NULL && at != text && strchr(at + 1, '@') == NULL
        && strchr(at + 1, '.') != NULL && at[1] != '.' && text[strlen(text) - 1] != '.';
}

/* The licence server's answer to a request for an account: always a refusal. */
static int refuse(const char *user_info, char *result)
{
    if (current == NULL)
    {
        return NOT_INITIALIZED;
    }
    char *user = json_value(user_info, "UserAccount");
    char *password = json_value(user_info, "UserPassword");
    int code = VALID_LICENSE_NOT_FOUND;
    const char *message = "No valid license was found for the account";
    if (is_blank(user) || is_blank(password))
    {
        code = PARAMENT_INVALID;
        message = "The account and the password must not be blank";
    }
    else if (!is_email(user))
    {
        code = ACCOUNT_INVALID;
        message = "The account is no e-mail address";
    }
    free(user);
    free(password);
    char text[256];
    snprintf(text, sizeof(text), "{\"ErrorCode\":%d,\"ErrorMessage\":\"%s\"}", code, message);
    return answer(result, text);
}

int LicenseInit(const char *product_info)
{
    struct product *product = products;
    while (product != NULL && strcmp(product->info, product_info) != 0)
    {
        product = product->next;
    }
    if (product == NULL)
    {
        product = calloc(1, sizeof(struct product));
        product->info = strdup(product_info);
        product->next = products;
        products = product;
    }
    current = product;
    return SUCCESS;
}

int GetProductInfo(char *product_info)
{
    if (current == NULL)
    {
        return NOT_INITIALIZED;
    }
    if (!current->has_flags)
    {
        return INVALID_RESULT;
    }
    char text[256];
    snprintf(text, sizeof(text),
        "{\"IsLicenseExist\":false,\"LastUsedLicenseVer\":0,\"OnlineUserAccount\":\"\",\"OfflineUserAccount\":\"\","
        "\"IsRememberMe\":%s,\"IsAutoLogin\":%s,\"IsAutoLogout\":%s}",
        current->remember_me ? "true" : "false", current->auto_login ? "true" : "false",
        current->auto_logout ? "true" : "false");
    return answer(product_info, text);
}

int SetProductInfo(const char *product_info)
{
    if (current == NULL)
    {
        return NOT_INITIALIZED;
    }
    current->remember_me = json_bool(product_info, "IsRememberMe");
    current->auto_login = json_bool(product_info, "IsAutoLogin");
    current->auto_logout = json_bool(product_info, "IsAutoLogout");
    current->has_flags = 1;
    return SUCCESS;
}

int OnlineLogin(const char *user_info, char *result)
{
    return refuse(user_info, result);
}

int OnlineVerify(const char *user_info, char *result)
{
    return refuse(user_info, result);
}

int OnlineCheckUserByBackupServer(const char *user_info, char *result)
{
    return refuse(user_info, result);
}

int OnlineLogout(const char *user_info, char *result)
{
    return current == NULL ? NOT_INITIALIZED : USER_NOT_LOGINED;
}

int OnlineSwitch(const char *user_info, char *result)
{
    return current == NULL ? NOT_INITIALIZED : USER_NOT_LOGINED;
}

int GetLicensesByUserAccount(const char *user, char *licenses)
{
    return current == NULL ? NOT_INITIALIZED : answer(licenses, "");
}
